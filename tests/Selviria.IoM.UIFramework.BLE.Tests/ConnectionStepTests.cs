/*
 * Drives the BLE connection wizard's steps against a BluetoothLE radio whose State the test sets
 * and whose Adapter takes added peripherals, with stub app, platform-settings and main-thread
 * services. Each test builds the framework through Framework, adds steps to a StepCollection, then
 * changes the radio or taps the view model's Next button and polls with WaitUntil for the expected
 * step state. The tests cover recovery once the radio is on, retries until the machine is
 * connected, step order, and cancel and reset.
 */
using Microsoft.Extensions.Logging.Abstractions;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Selviria.IoM.AppFramework.BLE;
using Selviria.IoM.AppFramework.BLE.Configuration;
using Selviria.IoM.AppFramework.BLE.Precondition.PlatformSettings;
using Selviria.IoM.AppFramework.BLE.Setup;
using Selviria.IoM.AppFramework.BLE.Tests;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Tests;
using Selviria.IoM.UIFramework.BLE.ConnectionEstablishment;
using Selviria.IoM.UIFramework.BLE.ConnectionEstablishment.Steps;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Headless;
using Zenvabex.Can.Filters;

namespace Selviria.IoM.UIFramework.BLE.Tests;

public class ConnectionStepTests
{
    private sealed class PlatformSettings : IPlatformSettingsService
    {
        /// <summary>
        /// Returns false for every service, so a request to enable Bluetooth through the platform
        /// settings never reports success.
        /// </summary>
        public Task<bool> RequestEnableServiceAsync(PlatformServiceName service) => Task.FromResult(false);
    }

    /// <summary>The app's side: answers the connection checks in turn and counts completions.</summary>
    private sealed class App : IConnectionEstablishmentDelegate
    {
        /// <summary>
        /// Each CheckConnection call dequeues one result, so a test enqueues one per expected
        /// check; a call past the last result throws InvalidOperationException from the empty
        /// queue.
        /// </summary>
        public Queue<ConnectionCheckResult> Checks { get; } = new();
        public int Established;
        public Task<ConnectionCheckResult> CheckConnection() => Task.FromResult(Checks.Dequeue());
        public void NotifyConnectionEstablished() => Established++;
        public void DisplayUserInformation(DisplayableUserInformation information) { }
    }

    /// <summary>A machine in range: it advertises and is found by a scan.</summary>
    private sealed class Machine : IDevice
    {
        public Guid Id { get; } = Guid.NewGuid();
        public string Name => "SELVIRIA_TEST";
        public int Rssi => -50;
        public object NativeDevice => this;
        public DeviceState State => DeviceState.Disconnected;
        public IList<AdvertisementRecord> AdvertisementRecords { get; } =
            new List<AdvertisementRecord> { new(AdType.ManufacturerSpecificData, new byte[] { 0x44, 0x01, 0x02, 0xFF }) };
        public Task<IReadOnlyList<IService>> GetServicesAsync(CancellationToken cancellationToken = default) => Task.FromResult<IReadOnlyList<IService>>(Array.Empty<IService>());
        public Task<IService> GetServiceAsync(Guid id, CancellationToken cancellationToken = default) => Task.FromResult<IService>(null!);
        public Task<bool> UpdateRssiAsync() => Task.FromResult(true);
        public Task<int> RequestMtuAsync(int requestValue) => Task.FromResult(requestValue);
        public bool UpdateConnectionInterval(ConnectionInterval interval) => true;
        public void Dispose() { }
    }

    private sealed class InlineMainThread : IMainThread
    {
        /// <summary>
        /// Runs each call at once on the caller's thread; the lock, also taken by the Action
        /// overload, lets one such action run at a time, while the Func overloads skip it.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action) { lock (this) action(); }
        public Task InvokeOnMainThreadAsync(Action action) { BeginInvokeOnMainThread(action); return Task.CompletedTask; }
        public Task<T> InvokeOnMainThreadAsync<T>(Func<T> func) => Task.FromResult(func());
        public Task InvokeOnMainThreadAsync(Func<Task> funcTask) => funcTask();
        public Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask) => funcTask();
    }

    public ConnectionStepTests()
    {
        // The icons take their colours from the app's resources, as on the phone.
        HeadlessPlatform.Start(() =>
        {
            var app = new Application();
            app.Resources.MergedDictionaries.Add(new AllResources());
            return app;
        });
    }

    private static IBleFramework Framework(BluetoothLE radio)
    {
        var setup = AppFramework.Core.Framework.Setup(new TestPlatform(), NullLoggerFactory.Instance)
            .WithDependencyContainer(new TestContainer(), AppFramework.Core.Framework.Options.UseExternalContainer)
            .WithBleSupport(new FilterConfigurationCollection(), radio);
        setup.RegisterSingleton<IPlatformSettingsService>(new PlatformSettings());
        setup.RegisterSingleton<IPreferences>(new MemoryPreferences());
        // Shortens discovery to 100 ms so a scan that finds no peripheral ends quickly instead of
        // holding up the test.
        setup.Configuration.GetSection<IBleConfigurationSection>().DiscoveryTimeout = TimeSpan.FromMilliseconds(100);
        setup.Apply();
        return setup.Resolve<IBleFramework>();
    }

    private static async Task WaitUntil(Func<bool> condition)
    {
        // Polls up to 200 times at 25 ms, about 5 s, then asserts once more so a condition that
        // never holds fails the test.
        for (var i = 0; i < 200 && !condition(); i++)
            await Task.Delay(25);
        Assert.True(condition());
    }

    [Fact]
    public async Task BluetoothCheckFailsWhileTheRadioIsOffAndPassesOnceItIsOn()
    {
        var radio = new BluetoothLE(BluetoothState.Off);
        var framework = Framework(radio);
        using var steps = new StepCollection();
        var check = new BluetoothActiveCheckStep(new StepActivator(steps), framework, NullLoggerFactory.Instance);
        var range = new ConfirmInMachineRangeStep(NullLoggerFactory.Instance);
        steps.Add(check);
        steps.Add(range);

        // Only the first step is activated; with the radio off the check should fail in the APP
        // scope, leave the range step Pending and show Activate.
        await steps.ActivateNext();
        Assert.Equal(StepState.Failed, check.State);
        Assert.Equal(Scope.APP, check.State.Scope);
        Assert.Equal(StepState.Pending, range.State);
        Assert.Equal("Activate", new TextProvider().StepButtonText(check));

        // The test activates nothing more: turning the radio on should make the check pass by
        // itself and the range step become Active.
        radio.State = BluetoothState.On;
        await WaitUntil(() => range.State == StepState.Active);
        Assert.Equal(StepState.Successful, check.State);

        // The range step stays Active until Notify is called; after that the whole collection is
        // expected to report success.
        range.Notify();
        await WaitUntil(() => steps.IsSuccessful);
    }

    [Fact]
    public async Task TheWizardRetriesTheScanAndTheCheckUntilTheMachineIsConnected()
    {
        var radio = new BluetoothLE();
        var framework = Framework(radio);
        var app = new App();
        // The first check reports a fault with its resolution title and the second succeeds, so
        // the summary step fails once and passes on the retry.
        app.Checks.Enqueue(ConnectionCheckResult.Failure("The motor is defect", "Check motor"));
        app.Checks.Enqueue(ConnectionCheckResult.Success());
        // All three steps share this context, started with the app so the summary step's check
        // reaches App.CheckConnection.
        var context = new Context();
        context.Start(app);
        var steps = new StepCollection();
        var activator = new StepActivator(steps);
        var select = new SelectPeripheralStep(context, activator, framework, NullLoggerFactory.Instance);
        var summary = new SummaryStep(context, activator, NullLoggerFactory.Instance);
        steps.Add(select);
        steps.Add(new DisplaySelectedPeripheralStep(context, NullLoggerFactory.Instance));
        steps.Add(summary);
        var viewModel = new ConnectionEstablishmentViewModel(new InlineMainThread());

        viewModel.Start(steps, CancellationToken.None);
        await WaitUntil(() => select.State == StepState.Failed);
        Assert.Equal(Scope.MACHINE, select.State.Scope);
        Assert.Equal("Retry", viewModel.Next.Label);
        Assert.Equal("Not able to determine available machine(s). Please hit refresh button.", viewModel.VisibleSteps.Single().Message);

        // The first scan found no peripheral; with the machine now in range, tapping Next,
        // labelled Retry, reruns the scan, and the summary step then fails with the first queued
        // result.
        radio.Adapter.AddPeripheral(new Machine());
        viewModel.Next.TapCommand.Execute(null);
        await WaitUntil(() => summary.State == StepState.Failed);
        Assert.Equal(Scope.MACHINE, summary.State.Scope);
        Assert.Equal("Check motor", summary.FailureResolutionTitle);
        // The check's own texts are shown, not the generic range hint.
        Assert.Equal("Check motor", viewModel.Next.Label);
        Assert.Equal("The motor is defect", viewModel.VisibleSteps.Last().Message);
        Assert.Same(ConnectionState.Error, viewModel.CenterState);
        Assert.Same(ConnectionState.Error, viewModel.IconState.Right);

        // The second tap dequeues the Success result; afterwards all three steps are visible and
        // the centre state shows success.
        viewModel.Next.TapCommand.Execute(null);
        await WaitUntil(() => summary.State == StepState.Successful);
        Assert.Same(ConnectionState.Success, viewModel.CenterState);
        Assert.Equal(3, viewModel.VisibleSteps.Count);
        // A third tap finishes the wizard, which calls App.NotifyConnectionEstablished exactly
        // once.
        viewModel.Next.TapCommand.Execute(null);
        await WaitUntil(() => app.Established == 1);
        viewModel.Dispose();
    }

    [Fact]
    public void AStepMustFollowTheStepsItRequires()
    {
        var steps = new StepCollection();
        var summary = new SummaryStep(new Context(), new StepActivator(steps), NullLoggerFactory.Instance);

        // SummaryStep needs steps that come before it, and the collection is empty, so Add throws
        // StepRequirementException.
        Assert.Throws<StepRequirementException>(() => steps.Add(summary));
    }

    [Fact]
    public async Task ACancelledActivationFailsAbortedAndAResetMakesTheStepPendingAgain()
    {
        var step = new ConfirmInMachineRangeStep(NullLoggerFactory.Instance);
        // The activation is not awaited yet: it stays running and the step stays Active until
        // something ends it.
        var activation = step.Activate();
        Assert.Equal(StepState.Active, step.State);

        // Cancelling ends the activation in the ABORTED scope, which counts as completed; Reset
        // then makes the step Pending again.
        step.CancelActivation();
        await activation;
        Assert.Equal(Scope.ABORTED, step.State.Scope);
        Assert.True(step.State.IsCompleted());

        step.Reset();
        Assert.Equal(StepState.Pending, step.State);
    }
}
