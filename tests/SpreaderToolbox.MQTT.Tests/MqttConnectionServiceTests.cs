using System.Net;
using System.Net.Sockets;
using Microsoft.Extensions.Logging.Abstractions;
using MQTTnet;
using MQTTnet.Server;
using Selviria.IoM.AppFramework.Core.Json;
using SpreaderToolbox.MQTT;
using SpreaderToolbox.MQTT.Diary;
using SpreaderToolbox.MQTT.Messages;
using SpreaderToolbox.MQTT.Subscriptions;

namespace SpreaderToolbox.MQTT.Tests;

public sealed class MqttConnectionServiceTests : IAsyncLifetime
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);
    /// <summary>
    /// Each test instance gets its own port, so tests never share a broker.
    /// </summary>
    private readonly int port = FreePort();
    private MqttServer broker = null!;
    private MqttConnectionService service = null!;

    public async Task InitializeAsync()
    {
        broker = new MqttServerFactory().CreateMqttServer(new MqttServerOptionsBuilder().WithDefaultEndpoint().WithDefaultEndpointPort(port).Build());
        await broker.StartAsync();
        // The framework's JSON factory, as the setup registers it.
        var json = (IJsonFactory)Activator.CreateInstance(typeof(IJsonFactory).Assembly.GetType("Selviria.IoM.AppFramework.Core.Json.JsonFactory")!, true)!;
        // The client id includes the port, so clients of different tests stay distinct.
        service = new MqttConnectionService(NullLoggerFactory.Instance, new MqttConnectionString("127.0.0.1", port, "app-" + port),
            new MqttClientFactory(), new JsonMessageParser(json), new JsonMessageFormatter(json), new MqttMessageCache());
    }

    public async Task DisposeAsync()
    {
        service.Dispose();
        await broker.StopAsync();
        broker.Dispose();
    }

    [Fact]
    public async Task PublishedDiaryStateReachesTheSubscriber()
    {
        // The state listener is registered before Start, so a quick CONNECTED event cannot be
        // missed.
        var connected = NextState(MqttConnectionState.CONNECTED);
        await service.Start();
        await connected.WaitAsync(Wait);

        var topic = new DiaryStateTopic("ABC1234567", "diary-1");
        // The handle's Completion finishes with the first payload received on the topic.
        var handle = SubscriptionHandle.Awaitable<DiaryStateTopic, DiaryStatePayload>(topic);
        // The subscription exists before the publish, so the message has a receiver.
        await using var subscription = await service.Subscribe(handle);
        await service.Publish(Message.Create(topic, new DiaryStatePayload("diary-1", true, "started")));

        var payload = await handle.Completion.WaitAsync(Wait);
        Assert.Equal(("diary-1", true, "started"), (payload.DiaryId, payload.Activated, payload.Information));
    }

    [Fact]
    public async Task LostConnectionReconnectsResubscribesAndSendsWhatWasPublishedMeanwhile()
    {
        var connected = NextState(MqttConnectionState.CONNECTED);
        await service.Start();
        await connected.WaitAsync(Wait);
        var topic = new DiaryStateTopic("ABC1234567", "diary-2");
        var handle = SubscriptionHandle.Awaitable<DiaryStateTopic, DiaryStatePayload>(topic);
        await using var subscription = await service.Subscribe(handle);

        // Registered before the broker stops, for the same reason as before Start.
        var lost = NextState(MqttConnectionState.CONNECTION_LOST);
        await broker.StopAsync();
        await lost.WaitAsync(Wait);
        Assert.False(service.IsConnected);
        // Published while disconnected; the test expects this message to arrive after the
        // reconnect and the renewed subscription.
        await service.Publish(Message.Create(topic, new DiaryStatePayload("diary-2", false)));

        var reconnected = NextState(MqttConnectionState.CONNECTED);
        await broker.StartAsync();
        await reconnected.WaitAsync(Wait);

        var payload = await handle.Completion.WaitAsync(Wait);
        Assert.Equal(("diary-2", false), (payload.DiaryId, payload.Activated));
    }

    private Task NextState(MqttConnectionState state)
    {
        // Continuations run asynchronously, so the awaiting test code does not run inside the
        // service's event raising.
        var reached = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        // Handlers are never removed; TrySetResult makes later repeats of the same state harmless.
        service.ConnectivityChanged += (_, e) => { if (e.ConectionState == state) reached.TrySetResult(); };
        return reached.Task;
    }

    /// <summary>
    /// The port is released again before the broker binds it.
    /// </summary>
    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
