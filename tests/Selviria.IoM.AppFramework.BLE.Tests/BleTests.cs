/*
 * Drives the BLE framework end to end against a simulated radio and peripheral: connecting, losing
 * and regaining the link, CAN frames over the link, the J1939 stack, a Bluetooth-off environment,
 * link quality, and cleanup of connections. Setup builds and applies one framework per test on a
 * test container with a short retry timeout, and Connect takes its environment through finding and
 * connecting to the peripheral. StateLog, hooked up through ConnectionObservable, records
 * connection states in order, and WaitUntil polls such state until a condition holds.
 * PlatformSettings and ConnectAttempts take the place of the platform settings service and the
 * logger factory.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Selviria.IoM.AppFramework.BLE.CAN;
using Selviria.IoM.AppFramework.BLE.Configuration;
using Selviria.IoM.AppFramework.BLE.Connection;
using Selviria.IoM.AppFramework.BLE.Discovery;
using Selviria.IoM.AppFramework.BLE.Env;
using Selviria.IoM.AppFramework.BLE.Precondition.PlatformSettings;
using Selviria.IoM.AppFramework.BLE.QualitySources;
using Selviria.IoM.AppFramework.BLE.Setup;
using Selviria.IoM.AppFramework.CAN.Setup;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Messaging;
using Selviria.IoM.AppFramework.Core.Setup;
using Selviria.IoM.AppFramework.Core.Tests;
using Selviria.IoM.ProductDatabase.Protocol;
using Selviria.IoM.ProductDatabase.Setup;
using Xamarin.Essentials.Interfaces;
using Zenvabex.API.Can;
using Zenvabex.API.J1939;
using Zenvabex.Can.Filters;

namespace Selviria.IoM.AppFramework.BLE.Tests;

public class BleTests
{
    /// <summary>
    /// Records every service the framework asks to enable and refuses each request, so an
    /// insufficient environment cannot be resolved through it.
    /// </summary>
    private sealed class PlatformSettings : IPlatformSettingsService
    {
        public List<PlatformServiceName> Requested { get; } = new();

        public Task<bool> RequestEnableServiceAsync(PlatformServiceName service)
        {
            Requested.Add(service);
            return Task.FromResult(false);
        }
    }

    private sealed class StateLog : ConnectionObserver
    {
        private readonly List<string> states = new();

        /// <summary>
        /// Returns a copy taken under the lock, because connection callbacks add states from other
        /// threads while the test reads them.
        /// </summary>
        public string[] States { get { lock (states) return states.ToArray(); } }

        private void Add(string state) { lock (states) states.Add(state); }
        public override void OnConnected(IConnectionReference reference, IConnected connected) => Add("Connected");
        public override void OnConnecting(IConnectionReference reference, IConnecting connecting) => Add("Connecting");
        public override void OnDisconnecting(IConnectionReference reference, IDisconnecting disconnecting) => Add("Disconnecting");
        public override void OnDisconnected(IConnectionReference reference, IDisconnected disconnected) => Add("Disconnected");
        public override void OnDestroyed(IConnectionReference reference) => Add("Destroyed");
    }

    /// <summary>
    /// The order matters: the container is chosen before BLE support is added, singletons and the
    /// retry timeout are set on the builder, and Apply runs last. A missing settings or logger
    /// argument falls back to a refusing PlatformSettings or to the null logger factory.
    /// </summary>
    private static FrameworkSetup Setup(BluetoothLE radio, PlatformSettings? settings = null, bool withJ1939 = false, ILoggerFactory? loggers = null)
    {
        var setup = Framework.Setup(new TestPlatform(), loggers ?? NullLoggerFactory.Instance)
            .WithDependencyContainer(new TestContainer(), Framework.Options.UseExternalContainer)
            .WithBleSupport(new FilterConfigurationCollection(), radio);
        setup.RegisterSingleton<IPlatformSettingsService>(settings ?? new PlatformSettings());
        setup.RegisterSingleton<IPreferences>(new MemoryPreferences());
        // With 50 ms between connect retries, the reconnect tests fit well within WaitUntil's
        // ten-second limit.
        setup.Configuration.GetSection<IBleConfigurationSection>().ConnectionRetryTimeout = TimeSpan.FromMilliseconds(50);
        // As the app sets it up.
        if (withJ1939) setup.WithJ1939(new J1939Name(new byte[] { 0x01, 0x00, 0x80, 0x2B, 0x00, 0xFF, 0x00, 0x20 }), 0xDA, true).WithProductDatabase(ServerType.APP_VIA_BLE);
        // Applied only after every registration and the optional J1939 and product database setup,
        // so later Resolve calls see all of them.
        setup.Apply();
        return setup;
    }

    private static async Task<IConnectionReference> Connect(FrameworkSetup setup)
    {
        // Fails unless the environment is sufficient; the reference must already point at a
        // connected state when ConnectTo returns.
        var environment = Assert.IsAssignableFrom<ISufficientEnvironment>(setup.Resolve<IBleFramework>().Environment);
        var found = Assert.IsType<PeripheralFound>(await environment.FindPeripheral());
        var reference = await environment.ConnectTo(found.Peripheral);
        Assert.IsAssignableFrom<IConnected>(reference.Target);
        return reference;
    }

    private static async Task WaitUntil(Func<bool> condition)
    {
        // The ten-second limit counts only the 20 ms delays, so time spent evaluating the
        // condition makes the real wait somewhat longer.
        for (var waited = 0; !condition(); waited += 20)
        {
            Assert.True(waited < 10000, "timed out");
            await Task.Delay(20);
        }
    }

    [Fact]
    public async Task ConnectsReconnectsAfterALostLinkAndDisconnects()
    {
        var radio = new BluetoothLE();
        var peripheral = new TestPeripheral("SELVIRIA_TEST");
        radio.Adapter.AddPeripheral(peripheral);
        var setup = Setup(radio);
        var log = new StateLog();
        using var observable = new ConnectionObservable(setup.Resolve<IConnectionReferenceRepository>(), log);

        var reference = await Connect(setup);
        // The observer first reports the reference's starting Disconnected state, then the two
        // steps of connecting.
        Assert.Equal(new[] { "Disconnected", "Connecting", "Connected" }, log.States);

        // Out of range: the link is lost and reconnecting keeps trying until the peripheral is back.
        radio.Adapter.RemovePeripheral(peripheral.Id);
        // Six states: the three from connecting, then Disconnecting, Disconnected and a Connecting
        // that stays pending while the peripheral is gone.
        await WaitUntil(() => log.States.Length == 6);
        Assert.Equal(new[] { "Disconnecting", "Disconnected", "Connecting" }, log.States[3..]);
        radio.Adapter.AddPeripheral(peripheral);
        await WaitUntil(() => log.States.Length == 7);
        Assert.Equal("Connected", log.States[6]);
        // Exactly one device is connected after the reconnect.
        Assert.Single(radio.Adapter.ConnectedDevices);

        await reference.For(connected: c => c.Disconnect(ConnectTransitionOptions.BY_USER));
        // A disconnect by the user ends in Disconnected and, unlike the lost link above, starts no
        // new Connecting.
        Assert.Equal(new[] { "Disconnecting", "Disconnected" }, log.States[7..]);
        Assert.IsAssignableFrom<IDisconnected>(reference.Target);
        Assert.Empty(radio.Adapter.ConnectedDevices);
    }

    [Fact]
    public async Task CanMessageGoesOutAsBleFrameAndComesBack()
    {
        var radio = new BluetoothLE();
        radio.Adapter.AddPeripheral(new TestPeripheral("SELVIRIA_TEST"));
        var setup = Setup(radio);
        await Connect(setup);
        var driver = setup.Resolve<IBleCanDriver>();
        var received = new TaskCompletionSource<CanMessage>();
        driver.Received += (s, e) => received.TrySetResult(e.Message);

        Assert.True(await driver.Write(new CanMessage { Identifier = 0x18EF00DA, Data = new byte[] { 1, 2, 3, 4, 5 } }));

        var echo = await received.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal(0x18EF00DAu, echo.Identifier);
        // The written message never sets Is29BitIdentifier, yet the echo must come back flagged as
        // 29-bit.
        Assert.True(echo.Is29BitIdentifier);
        Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, echo.Data);
    }

    [Fact]
    public async Task RawCanReportsAWriteToAClosedLinkAsFailed()
    {
        var radio = new BluetoothLE();
        radio.Adapter.AddPeripheral(new TestPeripheral("SELVIRIA_TEST"));
        var setup = Setup(radio);
        var reference = await Connect(setup);
        var rawCan = setup.Resolve<IRawCan>();
        Assert.True(rawCan.SendMsg(0x18EF00DA, new byte[] { 1 }, DalroDex.MessageProcessingPriority.LowPriority));

        ((IConnected)reference.Target).CanBusChannel.Output.TryComplete();
        Assert.False(rawCan.SendMsg(0x18EF00DA, new byte[] { 2 }, DalroDex.MessageProcessingPriority.LowPriority));
    }

    [Fact]
    public async Task ADisconnectEndsWhileReceivedFramesAreStillQueued()
    {
        var radio = new BluetoothLE();
        var peripheral = new TestPeripheral("SELVIRIA_TEST");
        radio.Adapter.AddPeripheral(peripheral);
        var setup = Setup(radio);
        var reference = await Connect(setup);
        var driver = setup.Resolve<IBleCanDriver>();
        // Starts at zero, so every handler call blocks until the Release below.
        using var handling = new SemaphoreSlim(0);
        var first = new TaskCompletionSource();
        // The first echo holds the input pump; the next ones wait in its queue.
        driver.Received += (s, e) => { first.TrySetResult(); handling.Wait(); };
        // Counts the frames already sent while connecting, so the wait below looks only at the
        // three written here.
        var sent = peripheral.CanFrames.Count;
        for (var i = 0; i < 3; i++)
            Assert.True(await driver.Write(new CanMessage { Identifier = 0x18EF00DA, Data = new[] { (byte)i } }));
        await first.Task.WaitAsync(TimeSpan.FromSeconds(10));
        await WaitUntil(() => peripheral.CanFrames.Count == sent + 3);

        // Started while one echo is held in the handler and two more wait in the queue; Release(3)
        // then lets each of the three handler calls return.
        var disconnect = reference.For(connected: c => c.Disconnect(ConnectTransitionOptions.BY_USER));
        handling.Release(3);

        await disconnect.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.IsAssignableFrom<IDisconnected>(reference.Target);
    }

    [Fact]
    public async Task TheBusStackJ1939ClaimsItsAddressOverTheLinkOnConnect()
    {
        var radio = new BluetoothLE();
        var peripheral = new TestPeripheral("SELVIRIA_TEST");
        radio.Adapter.AddPeripheral(peripheral);
        // Same radio and peripheral as the other tests, plus J1939 on address 0xDA and the product
        // database, as in the app.
        var setup = Setup(radio, withJ1939: true);

        await Connect(setup);

        // Address claim (PGN EE00, priority 6) from 0xDA to all, as a 29-bit CAN frame.
        await WaitUntil(() => peripheral.CanFrames.ToArray().Any(f => f.AsSpan(0, 5).SequenceEqual(new byte[] { 0x54, 0x18, 0xEE, 0xFF, 0xDA })));
    }

    [Fact]
    public async Task BluetoothOffMakesTheEnvironmentInsufficientUntilItIsOn()
    {
        var radio = new BluetoothLE(BluetoothState.Off);
        var settings = new PlatformSettings();
        var framework = Setup(radio, settings).Resolve<IBleFramework>();

        var insufficient = Assert.IsAssignableFrom<IInsufficientEnvironment>(framework.Environment);
        // The location side reports no problems; only the Bluetooth stack is insufficient.
        Assert.Empty(insufficient.LocationService);
        // Resolving asks PlatformSettings to enable Bluetooth; the request is refused, so the
        // result is false.
        Assert.False(await Assert.Single(insufficient.BluetoothStack).TryToResolve());
        Assert.Equal(PlatformServiceName.BLUETOOTH, Assert.Single(settings.Requested));

        // Powering up: the radio is not ready yet.
        radio.State = BluetoothState.TurningOn;
        // Environment is read again on each access, so the radio's state at that moment decides
        // its type.
        Assert.IsAssignableFrom<IInsufficientEnvironment>(framework.Environment);

        radio.State = BluetoothState.On;
        Assert.IsAssignableFrom<ISufficientEnvironment>(framework.Environment);
    }

    /// <summary>
    /// -90 and -91 sit on either side of the boundary between SUFFICIENT and INSUFFICIENT; -69
    /// falls in GOOD.
    /// </summary>
    [Theory]
    [InlineData(-69, QualityLevel.GOOD)]
    [InlineData(-90, QualityLevel.SUFFICIENT)]
    [InlineData(-91, QualityLevel.INSUFFICIENT)]
    public async Task QualityFollowsTheAdapterRssi(sbyte rssi, QualityLevel expected)
    {
        var radio = new BluetoothLE();
        var peripheral = new TestPeripheral("SELVIRIA_TEST");
        radio.Adapter.AddPeripheral(peripheral);
        var setup = Setup(radio);
        var monitor = setup.Resolve<IConnectionQualityMonitor>();
        await Connect(setup);

        var status = setup.Resolve<Hardware.Spec.ICan2BtStatus>();
        var before = status.LastUpdate;
        // The peripheral reports the given RSSI in a status message sent over the link.
        peripheral.SendStatus(rssi);

        // LastUpdate is set last, after the RSSI and the connection interval the monitor also weighs.
        await WaitUntil(() => status.LastUpdate != before);
        Assert.Equal(rssi, status.AdapterRawRssi);
        Assert.Equal(expected, monitor.OverallQualityLevel);
    }

    /// <summary>Counts the failed connect attempts the framework logs.</summary>
    private sealed class ConnectAttempts : ILoggerFactory, ILogger
    {
        /// <summary>
        /// Incremented on whichever thread does the logging and read with Volatile by the test.
        /// </summary>
        private int count;

        public int Count => Volatile.Read(ref count);

        public ILogger CreateLogger(string categoryName) => this;
        public void AddProvider(ILoggerProvider provider) { }
        public void Dispose() { }
        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;
        public bool IsEnabled(LogLevel logLevel) => true;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
        {
            // Matches the framework's message text exactly as it is spelled; every other log entry
            // is ignored.
            if (formatter(state, exception).StartsWith("Exception occured while connecting")) Interlocked.Increment(ref count);
        }
    }

    [Fact]
    public async Task ReconnectingToAPeripheralOutOfRangeWaitsBetweenAttempts()
    {
        var radio = new BluetoothLE();
        var peripheral = new TestPeripheral("SELVIRIA_TEST");
        radio.Adapter.AddPeripheral(peripheral);
        var attempts = new ConnectAttempts();
        var setup = Setup(radio, loggers: attempts);
        var log = new StateLog();
        using var observable = new ConnectionObservable(setup.Resolve<IConnectionReferenceRepository>(), log);
        await Connect(setup);

        radio.Adapter.RemovePeripheral(peripheral.Id);
        await WaitUntil(() => attempts.Count > 0);
        // Counts failures over a full second after the first one.
        await Task.Delay(1000);
        // One attempt per ConnectionRetryTimeout (50 ms), not as fast as the adapter fails.
        Assert.InRange(attempts.Count, 2, 40);

        radio.Adapter.AddPeripheral(peripheral);
        // Seven states again: the three of the first connect, the loss with its pending reconnect,
        // and then Connected.
        await WaitUntil(() => log.States.Length == 7);
        Assert.Equal("Connected", log.States[6]);
    }

    [Fact]
    public async Task ClearingTheConnectionsEndsTheirObservation()
    {
        var radio = new BluetoothLE();
        radio.Adapter.AddPeripheral(new TestPeripheral("SELVIRIA_TEST"));
        var setup = Setup(radio);
        var repository = setup.Resolve<IConnectionReferenceRepository>();
        var log = new StateLog();
        using var observable = new ConnectionObservable(repository, log);
        var reference = await Connect(setup);
        await reference.For(connected: c => c.Disconnect(ConnectTransitionOptions.BY_USER));

        // As the Bluetooth page does before it opens a new connection.
        await repository.ClearAllConnections();

        // Destroyed comes after the last Disconnected, once the repository drops the reference,
        // and no state follows it.
        Assert.Equal(new[] { "Disconnected", "Connecting", "Connected", "Disconnecting", "Disconnected", "Destroyed" }, log.States);
    }
}
