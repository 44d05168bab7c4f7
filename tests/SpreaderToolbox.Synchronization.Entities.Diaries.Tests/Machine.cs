using Selviria.IoM.ProductDatabase;
using Selviria.IoM.ProductDatabase.ObjectModel;
using Selviria.IoM.ProductDatabase.Participants;
using Selviria.IoM.ProductDatabase.Protocol;
using SpreaderToolbox.MQTT;
using SpreaderToolbox.MQTT.Subscriptions;

namespace SpreaderToolbox.Synchronization.Entities.Diaries.Tests;

/// <summary>
/// The spreader's product database in memory; unreachable while no spreader is connected.
/// </summary>
public sealed class Machine : IProductDatabaseService, IParticipantInfoService
{
    public readonly Dictionary<byte, IProduct> Products = new();
    public readonly List<byte> Activated = new();
    public bool Connected;
    public int TimeoutsLeft;

    /// <summary>
    /// Every operation that touches the spreader goes through this check and throws
    /// CommunicationException while Connected is false.
    /// </summary>
    private T Reachable<T>(T value) => Connected ? value : throw new CommunicationException("no spreader connected");

    /// <summary>
    /// With no id given, database 32 is read.
    /// </summary>
    public Task<IDatabaseIndex> ReadIndex(CancellationToken cancellationToken = default) => ReadIndex(32, cancellationToken);

    /// <summary>
    /// The timeout check comes before the connection check: the first TimeoutsLeft calls throw
    /// TimeoutException even when disconnected. Products are grouped into databases of 32 ids by id
    /// &gt;&gt; 5; for example 33 &gt;&gt; 5 == 32 &gt;&gt; 5 == 1, so 33 belongs to database 32.
    /// </summary>
    public Task<IDatabaseIndex> ReadIndex(byte id, CancellationToken cancellationToken = default) => TimeoutsLeft-- > 0
        ? Task.FromException<IDatabaseIndex>(new TimeoutException())
        : Task.FromResult<IDatabaseIndex>(Reachable(new Index { new Database(id, Products.Values.Where(p => p.Id >> 5 == id >> 5).ToArray()) }));

    /// <summary>
    /// An id with no product throws KeyNotFoundException from the dictionary.
    /// </summary>
    public Task<IProduct> GetProduct(byte productId, CancellationToken cancellationToken = default) => Task.FromResult(Reachable(Products[productId]));

    /// <summary>
    /// A product with the same id replaces the earlier one.
    /// </summary>
    public Task SetProduct(IProduct product, CancellationToken cancellationToken = default) => Task.FromResult(Products[Reachable(product.Id)] = product);

    public Task ActivateProduct(byte productId, CancellationToken cancellationToken = default)
    {
        Activated.Add(Reachable(productId));
        return Task.CompletedTask;
    }

    public Task DeleteProduct(byte productId, CancellationToken cancellationToken = default) => Task.FromResult(Products.Remove(productId));

    /// <summary>
    /// An unknown product or key yields empty memory, not an error.
    /// </summary>
    public Task<ReadOnlyMemory<byte>> GetProductProperty(byte productId, ushort keyId, CancellationToken cancellationToken = default) =>
        Task.FromResult(Reachable(Products.TryGetValue(productId, out var product)
            ? product.Properties.FirstOrDefault(p => p.Key == keyId)?.Value ?? ReadOnlyMemory<byte>.Empty
            : ReadOnlyMemory<byte>.Empty));

    public ProductBuilder CreateProductBuilder(byte productId, ProductStatus status) => new(productId, status);

    private sealed record Database(byte Id, IReadOnlyCollection<IProductInfo> Products) : IDatabaseInfo;

    private sealed class Index : List<IDatabaseInfo>, IDatabaseIndex
    {
        /// <summary>
        /// A database id that is not in the index throws KeyNotFoundException.
        /// </summary>
        public IDatabaseInfo InfoFor(byte id) => this.FirstOrDefault(d => d.Id == id) ?? throw new KeyNotFoundException();
    }

    public event EventHandler<ParticipantInfoChangedEventArgs<IClientInfo>>? ClientInfoChanged;
    public event EventHandler<ParticipantInfoChangedEventArgs<IServerInfo>>? ServerInfoChanged;
    public IClientInfo? ClientInfo { get; private set; }
    public IServerInfo? ServerInfo { get; private set; }
    public void Update(IClientInfo info) => ClientInfo = info;
    public void Update(IServerInfo info) => ServerInfo = info;
    IClientInfo? IInfoProvider<IClientInfo>.ProvideInfo() => ClientInfo;
    IServerInfo? IInfoProvider<IServerInfo>.ProvideInfo() => ServerInfo;
}

/// <summary>
/// The broker connection: keeps what is published.
/// </summary>
public sealed class Broker : IMqttConnectionService
{
    /// <summary>
    /// Holds every published message in order for assertions.
    /// </summary>
    public readonly List<object> Published = new();
    public event EventHandler<MqttConnectivityEventArgs>? ConnectivityChanged;
    public bool IsConnected => true;
    public Task Start(CancellationToken cancellationToken = default) => Task.CompletedTask;
    public Task Stop(CancellationToken cancellationToken = default) => Task.CompletedTask;
    public Task<IAsyncDisposable> Subscribe<TTopic, TPayload>(ISubscriptionHandle<TTopic, TPayload> subscription) where TTopic : ITopic, new() => throw new NotSupportedException();
    public Task Publish<TTopic, TPayload>(Message<TTopic, TPayload> message) where TTopic : ITopic, new()
    {
        Published.Add(message);
        return Task.CompletedTask;
    }
    public void Dispose() { }
}
