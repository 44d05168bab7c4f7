/*
 * Holds the live set of connection references and coordinates them with connection storage and the
 * BLE adapter. A single semaphore serializes add and remove. Removal first tears the connection
 * down with BY_USER, then drops it from the collection and from storage. UpdateConnectionReference
 * records state changes, subscribes to the adapter's DeviceConnectionLost when a reference becomes
 * connected, and unsubscribes once none is. That handler and Invalidate tear connections down
 * without removing them, and Reactivate reconnects every reference concurrently.
 */
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Logging;
using Microsoft.Extensions.Logging;
using Nito.AsyncEx;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.EventArgs;
using IAdapter = Plugin.BLE.Abstractions.Contracts.IAdapter;

namespace Selviria.IoM.AppFramework.BLE.Connection;

internal class ConnectionReferenceRepository : SafeDisposable, IConnectionReferenceRepository
{
    private readonly ILogger<ConnectionReferenceRepository> logger;
    private readonly IConnectionStorage connectionStorage;
    private readonly IAdapter adapter;
    protected ConnectionReferenceCollection ConnectionReferences { get; } = new();
    /// <summary>
    /// Guards both AddConnection and RemoveConnection, so adding an Id cannot interleave with
    /// removing it.
    /// </summary>
    private readonly SemaphoreSlim addConnectionSemaphore = new(1, 1);

    public ConnectionReferenceRepository(ILoggerFactory loggerFactory,
                                         IConnectionStorage connectionStorage,
                                         IAdapter adapter)
    {
        this.connectionStorage = connectionStorage;
        this.adapter = adapter;
        logger = loggerFactory.CreateLogger<ConnectionReferenceRepository>(this);
    }

    public IConnectionReferenceCollection Connections => ConnectionReferences;

    public IConnectionReference? ConnectionFor(IBlePeripheral peripheral) => ConnectionReferences.GetForId(peripheral.Id);

    async Task IConnectionReferenceRepository.AddConnection(IConnectionReference connectionReference)
    {
        await addConnectionSemaphore.WaitAsync().ConfigureAwait(false);
        try
        {
            // With the default ShouldAddConnection, a duplicate Id is ignored without error,
            // keeping at most one reference per peripheral.
            if(!ShouldAddConnection(connectionReference))
            {
                return;
            }

            logger.LogTrace("Adding connection with id {connectionId}", connectionReference.Id);
            ConnectionReferences.Add(connectionReference);
        }
        finally
        {
            addConnectionSemaphore.Release();
        }
    }

    public async Task RemoveConnection(IConnectionReference connectionReference)
    {
        await addConnectionSemaphore.WaitAsync().ConfigureAwait(false);
        try
        {
            // The teardown is awaited before removal. Connecting is aborted and connected is
            // disconnected, both as BY_USER, and a disconnecting reference is waited out with no
            // timeout.
            await connectionReference.For(
                                      disconnected: _ => Task.CompletedTask,
                                      connecting: connecting => connecting.Abort(ConnectTransitionOptions.BY_USER),
                                      connected: connected => connected.Disconnect(ConnectTransitionOptions.BY_USER),
                                      disconnecting:
                                      con => con.WaitForDisconnected(CancellationToken.None))
                                 .ConfigureAwait(false);

            logger.LogTrace("Removing connection with id {connectionId}", connectionReference.Id);
            ConnectionReferences.Remove(connectionReference);

            await connectionStorage.Remove(connectionReference.Id).ConfigureAwait(false);
        }
        finally
        {
            addConnectionSemaphore.Release();
        }
    }

    /// <summary>
    /// Virtual hook; the default rejects any reference whose Id is already present.
    /// </summary>
    protected virtual bool ShouldAddConnection(IConnectionReference connectionReference)
        => !ConnectionReferences.Any(c => c.Id == connectionReference.Id);

    IConnectionReference IConnectionReferenceRepository.UpdateConnectionReference(IBlePeripheral peripheral, IConnectionState newState)
    {
        // Throws when the peripheral has no reference, so a reference must be added before its
        // states are reported here.
        var connectionReference = ConnectionFor(peripheral);

        if(connectionReference == null)
        {
            throw new InvalidOperationException($"There is no connection for the peripheral {peripheral}");
        }

        connectionReference.UpdateTarget(newState);

        // Subscribing on each connected update is idempotent because RegisterDeviceConnectionLost
        // unsubscribes first. The check across all connections keeps the handler while any other
        // reference is still connected.
        if(newState is IConnected)
        {
            RegisterDeviceConnectionLost();
        }
        else if(!Connections.Any(c => c.Target is IConnected))
        {
            UnregisterDeviceConnectionLost();
        }

        return connectionReference;
    }

    async Task IConnectionReferenceRepository.Invalidate()
    {
        // Unsubscribing first means losses reported during this teardown do not also start the
        // AUTO_RECONNECT teardown in AdapterOnDeviceConnectionLost.
        UnregisterDeviceConnectionLost();
        logger.LogTrace("Invalidating {connectionReferencesCount} connections", ConnectionReferences.Count);
        var tasks = new List<Task>();
        // References stay in the collection and in storage. Each is torn down with INVALIDATED,
        // and all teardowns run concurrently.
        foreach(var connectionReference in ConnectionReferences)
        {
            tasks.Add(connectionReference.For(
                                 disconnected: _ => Task.CompletedTask,
                                 connecting: connecting => connecting.Abort(ConnectTransitionOptions.INVALIDATED),
                                 connected: connected => connected.Disconnect(ConnectTransitionOptions.INVALIDATED),
                                 disconnecting: disconnecting => disconnecting.WaitForDisconnected(CancellationToken.None)));
        }

        await Task.WhenAll(tasks).ConfigureAwait(false);
    }

    async Task IConnectionReferenceRepository.Reactivate(CancellationToken token)
    {
        logger.LogTrace("Reactivating {connectionReferencesCount} connections", ConnectionReferences.Count);
        // A reference left by a user disconnect skips its own Reconnect, so only the others
        // reconnect.
        await Task.WhenAll(ConnectionReferences.Select(item => item.Reconnect(token)).ToList()).ConfigureAwait(false);
    }

    public async Task ClearAllConnections()
    {
        // Storage is cleared before the collection, and reference states are left as they are.
        await connectionStorage.Clear().ConfigureAwait(false);
        ConnectionReferences.Clear();
    }

    protected override void Dispose(bool disposing)
    {
        if(disposing)
        {
            addConnectionSemaphore.Dispose();
        }
    }

    private void RegisterDeviceConnectionLost()
    {
        // Removing a handler that is not attached does nothing, so repeated registration leaves
        // exactly one subscription.
        UnregisterDeviceConnectionLost();
        logger.LogTrace("registering {eventName}", nameof(IAdapter.DeviceConnectionLost));

        adapter.DeviceConnectionLost += AdapterOnDeviceConnectionLost;
    }

    private void UnregisterDeviceConnectionLost()
    {
        logger.LogTrace("unregistering {eventName}", nameof(IAdapter.DeviceConnectionLost));
        adapter.DeviceConnectionLost -= AdapterOnDeviceConnectionLost;
    }

    private void AdapterOnDeviceConnectionLost(object? sender, DeviceErrorEventArgs e)
    {
        // The lost device is matched to a reference by Id, and unknown devices are ignored.
        var connectionReference = Connections.FirstOrDefault(item => item.IsFor(e.Device));
        if(connectionReference != null)
        {
            logger.LogTrace("connection lost to {connectionReferenceId}; disconnecting ...", connectionReference.Id);
            // Runs the same state-based teardown as removal, but with AUTO_RECONNECT; the returned
            // task is handed to Ignore rather than awaited.
            connectionReference.For(disconnected: _=> Task.CompletedTask,
                                    connecting: connecting => connecting.Abort(ConnectTransitionOptions.AUTO_RECONNECT),
                                    connected: connected => connected.Disconnect(ConnectTransitionOptions.AUTO_RECONNECT),
                                    disconnecting: connecting => connecting.WaitForDisconnected(CancellationToken.None))
                 .Ignore();
        }
    }
}
