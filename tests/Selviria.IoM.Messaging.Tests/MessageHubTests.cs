using Selviria.IoM.Messaging;

public class MessageHubTests
{
    private sealed class Ping : Message { public Ping() : base(null) { } }
    private sealed class Pong : Message { public Pong() : base(null) { } }

    [Fact]
    public async Task PublishReachesSyncThenAsyncSubscribersOfThatTypeOnly()
    {
        var hub = new MessageHub();
        var calls = new List<string>();
        // Subscribed before the sync handler, yet the expected order below puts it second. Sync
        // handlers run before async ones, whatever the subscription order.
        hub.Subscribe<Ping>(async _ => { await Task.Yield(); calls.Add("async"); });
        hub.Subscribe<Ping>(_ => calls.Add("sync"));
        hub.Subscribe<Pong>(_ => calls.Add("pong"));

        await hub.PublishAsync(new Ping());

        Assert.Equal(new[] { "sync", "async" }, calls);
    }

    [Fact]
    public async Task GenericPublishKeysOnTheStaticType()
    {
        var hub = new MessageHub();
        var got = 0;
        hub.Subscribe<Ping>(_ => got++);

        await hub.PublishAsync<IMessage>(new Ping());
        Assert.Equal(0, got);
        // Called without a type argument, this publish reaches the Ping subscriber by the
        // message's runtime type.
        await hub.PublishAsync((IMessage)new Ping());
        Assert.Equal(1, got);
    }

    [Fact]
    public async Task AThrowingHandlerStopsTheRest()
    {
        var hub = new MessageHub();
        var reached = false;
        // The cast picks the sync overload, because a lambda that only throws would also fit an
        // async handler.
        hub.Subscribe<Ping>((Action<Ping>)(_ => throw new InvalidOperationException()));
        hub.Subscribe<Ping>(_ => reached = true);

        await Assert.ThrowsAsync<InvalidOperationException>(() => hub.PublishAsync(new Ping()));
        // The exception ends the publish, so later handlers are not called.
        Assert.False(reached);
    }

    [Fact]
    public async Task AHandlerThatSubscribesWhilePublishingLetsThePublishFinish()
    {
        var hub = new MessageHub();
        var calls = new List<string>();
        hub.Subscribe<Ping>(_ => { calls.Add("first"); hub.Subscribe<Ping>(_ => calls.Add("later")); });
        hub.Subscribe<Ping>(async _ => { calls.Add("async"); hub.Subscribe<Ping>(_ => Task.CompletedTask); await Task.Yield(); });
        // A second async handler keeps the async list in use while the handler above adds to it.
        hub.Subscribe<Ping>(_ => Task.CompletedTask);

        await hub.PublishAsync(new Ping());

        // Handlers added during the publish are not called in that same publish.
        Assert.Equal(new[] { "first", "async" }, calls);
    }
}
