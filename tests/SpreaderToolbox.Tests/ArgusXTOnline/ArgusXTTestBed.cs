using System.Reflection;
using Prism.Ioc;
using Prism.Unity;
using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.IoM.AppFramework.Core.Timers;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;
using Selviria.IoM.AppFramework.Telemetry.Core.Values;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.UserDependencies;
using SpreaderToolbox.ArgusXTOnline;
using SpreaderToolbox.ArgusXTOnline.ActiveDiary.Services;
using SpreaderToolbox.ArgusXTOnline.Alarm.Services;
using SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Filter;
using SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Services;
using SpreaderToolbox.ArgusXTOnline.Communication.Services;
using SpreaderToolbox.ArgusXTOnline.Dataflow;
using SpreaderToolbox.ArgusXTOnline.Drawing.Services;
using SpreaderToolbox.ArgusXTOnline.Extensions;
using SpreaderToolbox.ArgusXTOnline.MobileTest.Services;
using SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Services;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Services;
using SpreaderToolbox.ArgusXTOnline.Sampling.Services;
using SpreaderToolbox.ArgusXTOnline.TramLineDetection.Services;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Models.Intern.ArgusXt;
using SpreaderToolbox.Services.AppLifecycle;
using SpreaderToolbox.Services.System;
using SpreaderToolbox.Services.Telemetry;
using Xamarin.Essentials.Implementation;
using Xamarin.Essentials.Interfaces;

namespace SpreaderToolbox.Tests.ArgusXTOnline;

/// <summary>
/// The ArgusXT online services registered as DefaultSetup registers them and joined by
/// Setup.SetupDataflow; the spreader (signal source), the diary, the monitoring settings and the
/// user's dialogs are played by the test.
/// </summary>
internal sealed class ArgusXTTestBed
{
    /// <summary>
    /// Field initialisers run before the constructor, so the seed can already fill Diary.
    /// </summary>
    public readonly UnityContainerExtension Container = new();
    public readonly TestSignalSource Signals = new();
    public readonly TestDiary Diary = new();
    public readonly TestMonitoring Monitoring = new();
    public readonly TestDialogs Dialogs = new();

    public ArgusXTTestBed(Action<TestDiary> seed = null)
    {
        // The seed runs before any service is set up, so the dataflow finds the seeded tram lines
        // and references from its start.
        seed?.Invoke(Diary);
        // The implementing type is taken by its full name from the assembly that holds
        // ILatestValueLookup.
        var lookup = typeof(ILatestValueLookup).Assembly.GetType("Selviria.IoM.AppFramework.Telemetry.Core.Values.LatestValueLookup")!;
        // The container is registered as its own IContainerProvider, so services that resolve
        // later get these same registrations and test doubles.
        Container.RegisterInstance<IContainerProvider>(Container)
            .RegisterInstance<IIoMLogger>(new IoMLogger())
            .RegisterInstance<ITimerFactory>(new TimerFactory(new DateTimeOffsetTimeSource()))
            .RegisterInstance<ISignalSource>(Signals)
            .RegisterInstance<IDiaryAccessor>(Diary)
            .RegisterInstance<IOnlineMonitoringService>(Monitoring)
            .RegisterInstance<IDialogFactory>(Dialogs)
            .RegisterInstance<IMainThread>(new MainThreadImplementation())
            .RegisterSingleton<IGlobalStateService, GlobalStateService>()
            .RegisterSingleton(typeof(ILatestValueLookup), lookup)
            .RegisterSingleton<IAppLifecycleService, AppLifecycleService>();
        var setup = new SpreaderToolbox.ArgusXTOnline.Setup(Container);
        // The default setup would register its own monitoring service and dialog factory; the
        // filter drops those so the test's instances stay in place.
        setup.RegisterDefaultServices(KeepingRegistry.Over(Container, typeof(IOnlineMonitoringService), typeof(IDialogFactory)));
        // The latest values follow the signal source before the dataflow reads them.
        Container.Resolve<ILatestValueLookup>();
        Ports = setup.SetupDataflow();
    }

    public DataflowPorts Ports { get; }

    /// <summary>
    /// Hands the registrations on to the container, but leaves the services the test plays as they are.
    /// </summary>
    internal class KeepingRegistry : DispatchProxy
    {
        private IContainerRegistry _inner;
        private Type[] _kept;

        public static IContainerRegistry Over(IContainerRegistry inner, params Type[] kept)
        {
            // DispatchProxy.Create takes no arguments and needs an unsealed proxy type with a
            // parameterless constructor, so the fields are set on the created proxy afterwards.
            var registry = DispatchProxy.Create<IContainerRegistry, KeepingRegistry>();
            ((KeepingRegistry)(object)registry)._inner = inner;
            ((KeepingRegistry)(object)registry)._kept = kept;
            return registry;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            // Only calls whose first argument is a kept Type are dropped; generic registrations
            // such as RegisterSingleton<IX, X>() carry no Type argument and always pass through.
            if (args.Length > 0 && args[0] is Type type && _kept.Contains(type))
                return this;
            var result = method.Invoke(_inner, args);
            // Fluent calls get the proxy back instead of the inner registry, so chained
            // registrations keep going through the filter.
            return result is IContainerRegistry ? this : result;
        }
    }

    public T Resolve<T>() => Container.Resolve<T>();

    /// <summary>
    /// The signals of one sample of the spreader, waiting until the dataflow has taken the sample.
    /// </summary>
    public void Sample(float speed, ushort discSpeed, byte shutter)
    {
        // The expected count is taken before any signal is raised, so the wait below is for
        // exactly this sample.
        var expected = Resolve<IStatefulSampleRepository>().Count() + 1;
        // Every signal is raised for each sample, so no value is left over from an earlier one.
        Signals.Raise(SpreaderDescriptor.WorkingWidth, 24f);
        Signals.Raise(SpreaderDescriptor.SpreadingDisc, SpreaderDisc.TS1);
        Signals.Raise(SpreaderDescriptor.SpreadDiscNominalSpeed, discSpeed);
        Signals.Raise(SpreaderDescriptor.MachineSpeed, speed);
        Signals.Raise(SpreaderDescriptor.SpreaderDiscSpeedLeft, discSpeed);
        Signals.Raise(SpreaderDescriptor.SpreaderDiscSpeedRight, discSpeed);
        Signals.Raise(SpreaderDescriptor.ShutterPositionLeft, shutter);
        Signals.Raise(SpreaderDescriptor.ShutterPositionRight, shutter);
        Signals.Raise(SpreaderDescriptor.DeliverySystemPositionLeft, (sbyte)0);
        Signals.Raise(SpreaderDescriptor.DeliverySystemPositionRight, (sbyte)0);
        Signals.Raise(SpreaderDescriptor.ThrowingAngle50CorrectedLeft, 30f);
        Signals.Raise(SpreaderDescriptor.ThrowingAngle50CorrectedRight, 32f);
        Signals.Raise(SpreaderDescriptor.ThrowDistance50Left, 12f);
        Signals.Raise(SpreaderDescriptor.ThrowDistance50Right, 13f);
        Signals.Raise(SpreaderDescriptor.ArgusXTAutoControlLeft, true);
        Signals.Raise(SpreaderDescriptor.ArgusXTAutoControlRight, true);
        Signals.Raise(SpreaderDescriptor.ArgusXTAutoOpt, true);
        Signals.Raise(SpreaderDescriptor.WindControlAutoOpt, false);
        Signals.Raise(SpreaderDescriptor.ArgusXTOffsetThrowDir, (short)0);
        Signals.Raise(SpreaderDescriptor.ArgusXTOffsetDiscSpeed, (short)0);
        // Returns only once the repository has grown by one; if the sample is never taken,
        // Eventually fails after its timeout.
        Eventually(() => Resolve<IStatefulSampleRepository>().Count() == expected);
    }

    public static void Eventually(Func<bool> condition)
    {
        // The condition is checked first, so one already true returns at once; otherwise it is
        // polled every 10 ms and fails after 10 seconds.
        var until = DateTime.UtcNow.AddSeconds(10);
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < until, "timed out");
            Thread.Sleep(10);
        }
    }

    /// <summary>
    /// Stands in for the telemetry signal source that parses the spreader's frames.
    /// </summary>
    internal sealed class TestSignalSource : ISignalSource
    {
        public event EventHandler<SignalEventArgs> Received;

        public void Raise<T>(IDescriptor<T> descriptor, T value) where T : struct
            => Received?.Invoke(this, new SignalEventArgs(descriptor, new SignalValue<T>(value, DateTimeOffset.Now)));
    }

    /// <summary>
    /// The user: each dialog waits until the test answers it.
    /// </summary>
    internal sealed class TestDialogs : IDialogFactory
    {
        public readonly List<string> Shown = new();
        /// <summary>
        /// Each shown dialog gets a new completion source, so Answer completes only the latest one;
        /// an answer given before a dialog is shown is lost when the next dialog replaces the
        /// source.
        /// </summary>
        private TaskCompletionSource<bool> _answer = new();

        public void Answer(bool accept) => _answer.TrySetResult(accept);

        public async Task<bool> AlertAsync(string message, string title, string button, CancellationToken cancellationToken = default)
            => await ConfirmAsync(message, title, button, null, cancellationToken);

        public Task<bool> ConfirmAsync(string message, string title, string acceptButton, string rejectButton, CancellationToken cancellationToken = default)
        {
            // Dialogs are shown from dataflow threads while the test reads the list.
            lock (Shown)
                Shown.Add(message);
            _answer = new TaskCompletionSource<bool>();
            return _answer.Task.WaitAsync(cancellationToken);
        }
    }

    /// <summary>
    /// The active diary in memory.
    /// </summary>
    internal sealed class TestDiary : IDiaryAccessor
    {
        public readonly List<SpreaderMonitoringValue> TramLines = new();
        public readonly List<SpreadQualityReference> References = new();
        private ArgusXTOnlineState _state;

        public void WriteXtDataToDiary(SpreaderMonitoringValue smv)
        {
            // The dataflow writes tram lines on its own threads while the test counts them.
            lock (TramLines)
                TramLines.Add(smv);
        }

        public List<SpreaderMonitoringValue> ReadXtDataFromDiary()
        {
            // A copy is returned so callers can iterate it outside the lock.
            lock (TramLines)
                return TramLines.ToList();
        }

        public int GetCountOfMonitoringValues() => ReadXtDataFromDiary().Count;
        public SpreaderMonitoringValue CalculatePercentil() => ReadXtDataFromDiary().CalcPercentile();
        /// <summary>
        /// References is read without a lock; it is filled by the seed before the services are set
        /// up.
        /// </summary>
        public List<SpreadQualityReference> ReadSpreadQualityReferences() => References.ToList();
        public uint bleSyncToken => 0;
        public uint spreadSettingId => 0;
        public ArgusXTOnlineState GetXtState() => _state;
        public void StoreXtState(ArgusXTOnlineState argusXtOnlineState) => _state = argusXtOnlineState;
        public MaterialFavorite GetMaterialFavorite() => null;
        public string GetTestDescription() => null;

        /// <summary>
        /// A seeded tram line lasts one minute with its mean half way: starting at 12:00 it stops
        /// at 12:01 with a mean at 12:00:30.
        /// </summary>
        public void AddTramLine(double width, double angle, DateTime at) => WriteXtDataToDiary(new SpreaderMonitoringValue
        {
            normalizedThrowingWidthSk = width, normalizedThrowingAngleSk = angle,
            startedAt = at, stoppedAt = at.AddMinutes(1), meanTimestamp = at.AddSeconds(30), discSpeed = 700, shutterPosition = 50
        });

        public void AddReference(double width, double angle, DistributionQuality quality, DateTime at) => References.Add(new SpreadQualityReference
        {
            normalizedThrowingWidthSk = width, normalizedThrowingAngleSk = angle,
            distributionQuality = quality, qualitySource = QualitySource.EasyCheck, createdAt = at
        });
    }
}
