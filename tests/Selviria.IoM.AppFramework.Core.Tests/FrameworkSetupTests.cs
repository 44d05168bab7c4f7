using Microsoft.Extensions.Logging.Abstractions;
using Selviria.IoM.AppFramework.Core.Configuration;
using Selviria.IoM.AppFramework.Core.Hooking;
using Selviria.IoM.AppFramework.Core.IoC;
using Selviria.IoM.AppFramework.Core.Json;
using Selviria.IoM.AppFramework.Core.ServiceDiscovery;
using Selviria.IoM.AppFramework.Core.Setup;
using Selviria.IoM.AppFramework.Core.Supervision;
using Selviria.IoM.AppFramework.Core.Timers;

namespace Selviria.IoM.AppFramework.Core.Tests;

public class FrameworkSetupTests
{
    /// <summary>
    /// Counts DoApply calls and captures what the container resolves at apply time.
    /// </summary>
    private sealed class ProbeSetup : FrameworkSetup
    {
        public ProbeSetup(FrameworkSetup setup) : base(setup) { }

        public int Applied { get; private set; }
        public ITimeSource? TimeSource { get; private set; }

        protected override void DoApply()
        {
            Applied++;
            TimeSource = Resolve<ITimeSource>();
        }
    }

    private sealed class ContainerHook : IHook<IDependencyContainer>
    {
        public IDependencyContainer? Seen { get; private set; }
        public void Trigger(IDependencyContainer parameter) => Seen = parameter;
    }

    private static FrameworkSetup NewSetup(IPlatform? platform = null) =>
        Framework.Setup(platform ?? new TestPlatform(), NullLoggerFactory.Instance)
            .WithDependencyContainer(new TestContainer(), Framework.Options.UseExternalContainer);

    [Fact]
    public void ChainRegistersAppliesOnceAndResolves()
    {
        var setup = NewSetup().WithServiceDiscovery();
        var probe = setup.For<ProbeSetup>();
        // A setup wrapped around another shares its registered setups, so For returns the same
        // probe.
        Assert.Same(probe, new FrameworkSetup(setup).For<ProbeSetup>());

        setup.Apply();
        // Apply is idempotent: DoApply runs once however often it is called.
        setup.Apply();

        Assert.Equal(1, probe.Applied);
        // With no ITimeSource registered by the test, the framework supplies
        // DateTimeOffsetTimeSource.
        Assert.IsType<DateTimeOffsetTimeSource>(probe.TimeSource);
        Assert.Same(setup.Configuration, probe.Resolve<IConfigurationCollection>());
        Assert.NotNull(setup.Configuration.GetSection<ISupervisorConfigurationSection>());
        var json = setup.Resolve<IJsonFactory>();
        Assert.Equal(new[] { 1, 2 }, json.CreateDeserializer("any").Deserialize<int[]>(json.CreateSerializer().SerializeToBytes(new[] { 1, 2 })));
    }

    [Fact]
    public void ChainWithoutAContainerRefusesRegistrations()
    {
        var setup = Framework.Setup(new TestPlatform(), NullLoggerFactory.Instance);

        // Without a container, every registration throws InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => setup.RegisterSingleton<ITimeSource, DateTimeOffsetTimeSource>());
        // WithDependencyContainer rejects Options.None with ArgumentException.
        Assert.Throws<ArgumentException>(() => setup.WithDependencyContainer(new TestContainer(), Framework.Options.None));
    }

    [Fact]
    public void HooksAreTriggeredForTheirSetupTypeOnly()
    {
        var platform = new TestPlatform();
        var hook = new ContainerHook();
        platform.Hooks.Register<ProbeSetup>(hook);
        var setup = NewSetup(platform);

        // Hooks registered for ProbeSetup are not reached through the FrameworkSetup collection.
        platform.Hooks.CollectionFor<FrameworkSetup>().Trigger<IDependencyContainer>(setup);
        Assert.Null(hook.Seen);
        // The ProbeSetup collection does reach the hook, which receives the setup as its
        // container.
        platform.Hooks.CollectionFor(typeof(ProbeSetup)).Trigger<IDependencyContainer>(setup);
        Assert.Same(setup, hook.Seen);
    }

    [Fact]
    public void ConfigurationSectionsAreReadBackByTheirType()
    {
        var configuration = NewSetup().Configuration;
        var section = new TestSection();
        configuration.AddSection<ITestSection>(section);

        Assert.Same(section, configuration.GetSection<ITestSection>());
        // Sections are found by the exact type given to AddSection; asking by the concrete class
        // fails with SECTION_NOT_FOUND.
        var missing = Assert.Throws<ConfigurationException>(() => configuration.GetSection<TestSection>());
        Assert.Equal(ConfigurationErrorCode.SECTION_NOT_FOUND, missing.ErrorCode);
    }

    private interface ITestSection : IConfigurationSection { }
    private sealed class TestSection : ITestSection { }

    private sealed class Resolver : IServiceDiscoveryServiceResolver
    {
        public ServiceIdentifier Identifier => ServiceIdentifierConstants.AccountRecoveryServiceIdentifier;
        public Task<Uri?> GetServiceUrl() => Task.FromResult<Uri?>(new Uri("https://recovery.test/"));
    }

    [Fact]
    public async Task ServiceDiscoveryAnswersKnownIdentifiersOnly()
    {
        var setup = NewSetup().WithServiceDiscovery();
        setup.RegisterMultipleType<IServiceDiscoveryServiceResolver, Resolver>();
        var discovery = setup.Resolve<IServiceDiscoveryService>();

        // An identifier built anew from the name finds the resolver registered for the constant,
        // so lookup goes by value.
        Assert.Equal(new Uri("https://recovery.test/"), await discovery.GetBrowserUrlForService(new ServiceIdentifier("AccountRecovery")));
        // An identifier with no resolver yields null rather than an exception.
        Assert.Null(await discovery.GetBrowserUrlForService(ServiceIdentifierConstants.LicensesManagementServiceIdentifier));
    }

    [Fact]
    public async Task DelayFiresOnceAndIntervalGoesOnAfterAFailingRun()
    {
        var timers = NewSetup().Resolve<ITimerFactory>();
        var fired = new TaskCompletionSource();
        using var delay = timers.NewDelay(TimeSpan.FromMilliseconds(10), () => fired.SetResult());
        delay.Start();
        await fired.Task.WaitAsync(TimeSpan.FromSeconds(5));

        var runs = 0;
        var failures = 0;
        var twice = new TaskCompletionSource();
        using var interval = timers.NewInterval(TimeSpan.FromMilliseconds(10), _ =>
        {
            // Every run throws; reaching a second run shows the interval kept going after the
            // first failure.
            if (Interlocked.Increment(ref runs) == 2) twice.TrySetResult();
            throw new InvalidOperationException("run failed");
        });
        interval.ExceptionOccurred += (_, _) => Interlocked.Increment(ref failures);
        interval.Start();
        await twice.Task.WaitAsync(TimeSpan.FromSeconds(5));
        interval.Stop();

        // Only at least one failure is required, since the handler may trail the second run.
        Assert.True(Volatile.Read(ref failures) >= 1);
    }
}
