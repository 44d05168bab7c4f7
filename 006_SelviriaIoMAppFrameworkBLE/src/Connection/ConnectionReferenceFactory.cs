/*
 * Builds connection references, each starting from a disconnected state, and records them in
 * connection storage. Create persists a stored entry with the current time and automatic reconnect
 * behaviour. CreateFromStorage reloads every stored Id, resolves each one to a known device
 * through discovery and rebuilds it with Create, dropping any Id that cannot be resolved.
 */
using System.Collections.Immutable;
using Selviria.IoM.AppFramework.BLE.Discovery;
using Selviria.IoM.AppFramework.Core.Logging;
using Microsoft.Extensions.Logging;

namespace Selviria.IoM.AppFramework.BLE.Connection;

internal sealed class ConnectionReferenceFactory : IConnectionReferenceFactory
{
    private readonly IStateFactory stateFactory;
    private readonly IStateDispatcher stateDispatcher;
    private readonly IConnectionStorage connectionStorage;
    private readonly IBlePeripheralDiscovery discovery;

    private readonly ILogger<ConnectionReferenceFactory> logger;
    private readonly ILoggerFactory loggerFactory;

    public ConnectionReferenceFactory(IStateFactory stateFactory,
                                      IStateDispatcher stateDispatcher,
                                      IConnectionStorage connectionStorage,
                                      IBlePeripheralDiscovery discovery,
                                      ILoggerFactory loggerFactory)
    {
        this.stateFactory = stateFactory;
        this.stateDispatcher = stateDispatcher;
        this.connectionStorage = connectionStorage;
        this.discovery = discovery;
        this.loggerFactory = loggerFactory;
        this.logger = loggerFactory.CreateLogger<ConnectionReferenceFactory>(this);
    }

    public async Task<IConnectionReference> Create(IBlePeripheral peripheral)
    {
        logger.LogTrace("Creating new connection for {connectionId}", peripheral.Id);
        var result = new ConnectionReference(peripheral, stateFactory.CreateDisconnected(peripheral, stateDispatcher), loggerFactory);

        // Persisting happens on every Create, restores included, so a restored entry is written
        // again with a fresh timestamp.
        var storedConnection = new StoredConnection(peripheral.Id, DateTimeOffset.Now, ReconnectBehaviour.AUTOMATIC);
        await connectionStorage.Persist(storedConnection).ConfigureAwait(false);
        logger.LogTrace("connection for {connectionId} persisted", peripheral.Id);

        return result;
    }

    public async Task<IReadOnlyList<IConnectionReference>> CreateFromStorage()
    {
        logger.LogTrace("Restoring connections from cache");

        var connections = await connectionStorage.LoadAll().ConfigureAwait(false);
        logger.LogTrace("Loaded {connectionsCount} connections from cache", connections.Count);

        // All Ids are restored concurrently, and Result is read only after WhenAll has completed
        // every task; tasks for unknown devices yield null and are filtered out.
        var tasks = connections.Select(con => LoadById(con.Id)).ToList();
        await Task.WhenAll(tasks).ConfigureAwait(false);

        return tasks.Where(item => item.Result != null).Select(item => item.Result).ToList();
    }

    private async Task<IConnectionReference?> LoadById(Guid id)
    {
        // Storage is loaded again for each Id, so an Id removed from storage since the first load
        // is skipped.
        if ((await connectionStorage.LoadAll().ConfigureAwait(false)).All(con => con.Id != id))
        {
            // no known connection for that device
            return null;
        }

        logger.LogTrace("Trying to discover known device for \"{connectionId}\"", id);
        // A device that discovery cannot supply yields null with a warning rather than an
        // exception.
        var peripheral = discovery.GetKnownDevice(id);
        if(peripheral == null)
        {
            logger.LogWarning("Known device for \"{id}\" is null!", id);
            return null;
        }

        return await Create(peripheral).ConfigureAwait(false);
    }
}
