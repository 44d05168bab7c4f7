using Selviria.IoM.AppFramework.BLE.Connection;
using Selviria.IoM.AppFramework.BLE.Discovery;
using Selviria.IoM.AppFramework.Core.Logging;
using Microsoft.Extensions.Logging;

namespace Selviria.IoM.AppFramework.BLE.Env;

/// <summary>
/// The environment while bluetooth and location service are usable: discovery and connections go
/// to the framework's discovery and repository. Activating it reconnects the known links,
/// deactivating it ends them as invalidated.
/// </summary>
internal sealed class SufficientEnvironment : ISufficientEnvironment
{
    private readonly IConnectionReferenceFactory connectionReferenceFactory;
    private readonly IConnectionReferenceRepository repository;
    private readonly IBlePeripheralDiscovery discovery;
    private readonly ILogger<SufficientEnvironment> logger;

    public SufficientEnvironment(IConnectionReferenceFactory connectionReferenceFactory, IConnectionReferenceRepository repository, IBlePeripheralDiscovery discovery, ILoggerFactory loggerFactory)
    {
        this.connectionReferenceFactory = connectionReferenceFactory;
        this.repository = repository;
        this.discovery = discovery;
        logger = loggerFactory.CreateLogger<SufficientEnvironment>(this);
    }

    public IConnectionReferenceCollection Connections => repository.Connections;

    public Task<DiscoveryResult> FindPeripheral(CancellationToken cancellationToken = default) => discovery.FindPeripheral(cancellationToken);

    public Task<DiscoveryResult> FindPeripheral(IBlePeripheral peripheral, CancellationToken cancellationToken = default) => discovery.FindPeripheral(peripheral, cancellationToken);

    /// <summary>
    /// A peripheral with no reference yet gets a new one, which is added before connecting, since
    /// every state change is recorded on the peripheral's reference.
    /// </summary>
    public async Task<IConnectionReference> ConnectTo(IBlePeripheral peripheral, ConnectTransitionOptions connectTransitionOptions = ConnectTransitionOptions.INITIAL_PAIRING, CancellationToken cancellationToken = default)
    {
        IConnectionReference reference = repository.ConnectionFor(peripheral) ?? await connectionReferenceFactory.Create(peripheral).ConfigureAwait(false);
        // Called for a reused reference as well as a new one.
        await repository.AddConnection(reference).ConfigureAwait(false);
        return await reference.Connect(connectTransitionOptions, cancellationToken).ConfigureAwait(false);
    }

    public async Task RestoreConnectionsFromCache(CancellationToken cancellationToken = default)
    {
        // All stored references are in the repository before Reactivate runs, so it covers every
        // one of them.
        foreach (IConnectionReference reference in await connectionReferenceFactory.CreateFromStorage().ConfigureAwait(false))
        {
            await repository.AddConnection(reference).ConfigureAwait(false);
        }

        await repository.Reactivate(cancellationToken).ConfigureAwait(false);
    }

    public IConnectionReference ConnectionFor(IBlePeripheral peripheral) => repository.ConnectionFor(peripheral);

    public Task ClearAllConnections() => repository.ClearAllConnections();

    public Task RemoveConnection(IConnectionReference connectionReference) => repository.RemoveConnection(connectionReference);

    /// <summary>
    /// These repository members are not on the public surface and forward unchanged.
    /// </summary>
    Task IConnectionReferenceRepository.AddConnection(IConnectionReference connectionReference) => repository.AddConnection(connectionReference);

    IConnectionReference IConnectionReferenceRepository.UpdateConnectionReference(IBlePeripheral peripheral, IConnectionState newState) => repository.UpdateConnectionReference(peripheral, newState);

    Task IConnectionReferenceRepository.Invalidate() => repository.Invalidate();

    Task IConnectionReferenceRepository.Reactivate(CancellationToken token) => repository.Reactivate(token);

    /// <summary>
    /// These interface members cannot await, so the tasks run on and only a fault is logged.
    /// </summary>
    void IBleFrameworkEnvironment.Activated() => LogFailure(repository.Reactivate(), "reconnect");

    void IBleFrameworkEnvironment.Deactivated() => LogFailure(repository.Invalidate(), "invalidate");

    private void LogFailure(Task task, string action)
    {
        // OnlyOnFaulted skips success and cancellation. Reading t.Exception marks the fault as
        // observed, so it is not raised as unobserved. TaskScheduler.Default keeps the log off any
        // captured context, and CancellationToken.None means the continuation is never cancelled.
        task.ContinueWith(t => logger.LogWarning(t.Exception, "Failed to {action} the connections", action),
                          CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.Default);
    }
}
