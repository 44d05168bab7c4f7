using System.Net;
using LiteDB;
using Microsoft.Extensions.Logging.Abstractions;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Http;
using Selviria.IoM.AppFramework.Core.Setup;
using Selviria.IoM.AppFramework.Core.Tests;
using Selviria.IoM.AppFramework.Telemetry.Core.Configuration;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;
using Selviria.IoM.AppFramework.Telemetry.Core.Description.ValidityTables;
using Selviria.IoM.AppFramework.Telemetry.Core.Exceptions;
using Selviria.IoM.AppFramework.Telemetry.Core.Extensions;
using Selviria.IoM.AppFramework.Telemetry.Core.Models;
using Selviria.IoM.AppFramework.Telemetry.Core.Parsing;
using Selviria.IoM.AppFramework.Telemetry.Core.Persistence;
using Selviria.IoM.AppFramework.Telemetry.Core.Persistence.Models;
using Selviria.IoM.AppFramework.Telemetry.Core.Policies;
using Selviria.IoM.AppFramework.Telemetry.Core.Services;
using Selviria.IoM.AppFramework.Telemetry.Core.Setup;
using Selviria.IoM.AppFramework.Telemetry.Core.Sources;
using Selviria.IoM.AppFramework.Telemetry.Core.Values;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Tests;

public class TelemetryTests
{
    private const uint ID = 0x18FF2010;
    private static readonly Multiplexer MUX = new(0x21);

    /// <summary>
    /// The Speed range spans 214.7 - (-194.8) = 409.5 = 4095 × 0.1. Start bits 8, 20 and 28 with
    /// lengths 12, 8 and 8 follow one another after byte 0.
    /// </summary>
    private static readonly IDescriptor<float> Speed = new ParseInstruction<float>(ID, MUX, 8, 12, 10f, -194.8f, 214.7f, 0.1f, "Speed").ToDescriptor(new SignalUnit("m/s"));
    private static readonly IDescriptor<short> Offset = new ParseInstruction<short>(ID, MUX, 20, 8, 0, -100, 100, null, "Offset").ToDescriptor(new SignalUnit("mm"));
    private static readonly IDescriptor<byte> Level = new ParseInstruction<byte>(ID, MUX, 28, 8, 0, 0, 100, null, "Level").ToDescriptor(new SignalUnit("%"));

    private sealed class Repository : IDescriptorRepository
    {
        public IEnumerable<IDescriptor> Descriptors { get; } = new IDescriptor[] { Speed, Offset, Level };
    }

    /// <summary>Frames as a CAN bus would hand them on.</summary>
    private sealed class Bus : ITelemetryPayloadSource
    {
        public event EventHandler<TelemetryPayloadEventArgs>? Received;
        /// <summary>
        /// Raises Received on the caller's thread, so the values can be checked right after Send.
        /// </summary>
        public void Send(uint id, byte[] data) => Received?.Invoke(this, new TelemetryPayloadEventArgs(id, data));
    }

    private static FrameworkSetup Telemetry(string? cache = null)
    {
        var setup = Framework.Setup(new TestPlatform(), NullLoggerFactory.Instance)
            .WithDependencyContainer(new TestContainer(), Framework.Options.UseExternalContainer);
        setup.WithTelemetry<Bus>(new Repository());
        // Without a given path, each setup gets its own new temp file as cache.
        setup.Configuration.GetSection<ITelemetryConfigurationSection>().SignalCachePath = cache ?? Path.GetTempFileName();
        setup.Apply();
        return setup;
    }

    private static byte[] Payload(float speed, short offset, byte level) =>
        (byte[])new MessagePayloadBuilder(ID)
            .AppendValueOrFallback(speed, Speed, FallbackValue.MAX)
            .AppendValueOrFallback(offset, Offset, FallbackValue.MIN)
            .AppendValueOrFallback(level, Level, FallbackValue.UsedIfNoValuePresent);

    [Fact]
    public void SignalsAreParsedFromTheirMessageIntoValueAndUnitWithFallbacksOutOfRange()
    {
        var setup = Telemetry();
        var lookup = setup.Resolve<ILatestValueLookup>();
        var bus = (Bus)setup.Resolve<ITelemetryPayloadSource>();

        bus.Send(ID, Payload(12.3f, -42, 55));
        Assert.Equal(12.3f, lookup.Get(Speed).Value, 3);
        Assert.Equal("m/s", Speed.Unit.Label);
        Assert.Equal(-42, lookup.Get(Offset).Value);
        Assert.Equal(55, lookup.Get(Level).Value);

        // Out-of-range or NaN values take their fallback: Speed its maximum 214.7, Offset its
        // minimum -100, Level 255 (all 8 bits set).
        bus.Send(ID, Payload(float.NaN, 300, 200));
        Assert.Equal(214.7f, lookup.Get(Speed).Value, 3);
        Assert.Equal(-100, lookup.Get(Offset).Value);
        Assert.Equal(255, lookup.Get(Level).Value);

        var other = Payload(1, 1, 1);
        // Byte 0 holds the multiplexer; 0x22 does not match 0x21, so this frame is ignored.
        other[0] = 0x22;
        bus.Send(ID, other);
        // A frame with a different ID is ignored too, so Offset keeps -100 from the earlier frame.
        bus.Send(ID + 1, Payload(1, 1, 1));
        Assert.Equal(-100, lookup.Get(Offset).Value);
        // The builder refuses a descriptor whose message ID differs from its own.
        Assert.Throws<ArgumentException>(() => new MessagePayloadBuilder(ID + 1).AppendValueOrFallback(1f, Speed, FallbackValue.MIN));
    }

    [Fact]
    public async Task TimeoutPolicyFiresWhenTheSignalStopsArriving()
    {
        var setup = Telemetry();
        var enforcer = setup.Resolve<ITelemetryPolicyEnforcer>();
        var bus = (Bus)setup.Resolve<ITelemetryPayloadSource>();
        var fired = new TaskCompletionSource<DateTime>();

        var started = DateTime.UtcNow;
        using var token = enforcer.AddTimeoutForDescriptor(Level, TimeSpan.FromMilliseconds(300), PolicyTrigger.RECEIVED, () => fired.TrySetResult(DateTime.UtcNow));
        await Task.Delay(150);
        // Receipt at 150 ms restarts the 300 ms timeout: 150 + 300 = 450 ms, asserted with 10 ms
        // of slack as 440.
        bus.Send(ID, Payload(1, 1, 1));

        Assert.True(await fired.Task.WaitAsync(TimeSpan.FromSeconds(5)) - started >= TimeSpan.FromMilliseconds(440));
        // A zero timeout is rejected.
        Assert.Throws<ArgumentException>(() => enforcer.AddTimeoutForDescriptor(Level, TimeSpan.Zero, PolicyTrigger.CHANGED, () => { }));
    }

    [Fact]
    public void ReceivedSignalsArePersistedAndReadBackInChunks()
    {
        var path = Path.GetTempFileName();
        File.Delete(path);
        var setup = Telemetry(path);
        var repository = setup.Resolve<ISignalRepository>();
        using var cache = new SignalCache(setup.Resolve<ISignalSource>(), repository);
        var bus = (Bus)setup.Resolve<ITelemetryPayloadSource>();

        bus.Send(ID, Payload(12.3f, -42, 55));
        // One frame yields three signals, one per descriptor.
        Assert.Equal(3, cache.NextChunk().Count());
        ((IDisposable)repository).Dispose();

        // The first repository is disposed before a second one opens the same file.
        using var stored = new LiteDbSignalRepository(setup.Configuration, NullLoggerFactory.Instance);
        // Values come back as longs: 12.3 m/s is stored as 12.
        Assert.Equal(new[] { ("Speed", 12L), ("Offset", -42L), ("Level", 55L) }, stored.Peek(10).Select(s => (s.Identifier, s.Value)));
        var chunk = new Chunk(stored, stored.Peek(2));
        chunk.Delete();
        // Deleting the chunk of the first two signals removes Speed and Offset and leaves only
        // Level.
        Assert.Equal("Level", Assert.Single(stored.Peek(10)).Identifier);
    }

    private sealed class Loopback : ITelemetryEndpointConfiguration
    {
        public Uri Endpoint { get; init; } = null!;
    }

    [Fact]
    public async Task SignalsAreUploadedAsJsonAndAFailedDeliveryIsReported()
    {
        // 20000 + pid % 20000 lies in 20000..39999; for example pid 4321 gives port 24321.
        var port = 20000 + Environment.ProcessId % 20000;
        var url = $"http://127.0.0.1:{port}/telemetry/";
        using var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        using var service = new TelemetryEndpointService(new Loopback { Endpoint = new Uri(url) }, new HttpClientFactory(), NullLoggerFactory.Instance);
        var message = new Message { Data = new MessageData { Signals = new List<SignalDto> { new() { Identifier = "Speed", Value = 12 } } } };

        foreach (var status in new[] { 204, 500 })
        {
            // Send is started but not awaited until the listener has answered, since the two wait
            // on each other.
            var send = service.Send(message);
            var context = await listener.GetContextAsync();
            var body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
            context.Response.StatusCode = status;
            context.Response.Close();

            Assert.Equal("POST", context.Request.HttpMethod);
            // The JSON names are lower camel case: Identifier becomes "identifier".
            Assert.Contains("\"identifier\":\"Speed\"", body);
            // 204 completes the send; 500 raises SendTelemetryDataException carrying the status.
            if (status == 204)
                await send;
            else
                Assert.Equal(HttpStatusCode.InternalServerError, (await Assert.ThrowsAsync<SendTelemetryDataException>(() => send)).StatusCode);
        }

        listener.Stop();
        // With the listener stopped the connection fails, and the exception wraps an
        // HttpRequestException.
        var unreachable = await Assert.ThrowsAsync<SendTelemetryDataException>(() => service.Send(message));
        Assert.IsType<HttpRequestException>(unreachable.InnerException);
    }
}
