namespace Selviria.IoM.AppFramework.BLE.Connection;

/// <summary>
/// Provides a set of <see cref="IConnectionReference" />-collection or single object access.
/// Responsible for choosing right connection reference or it's association with a certain
/// <see cref="IBlePeripheral" />.
/// </summary>
public interface IConnectionReferenceRepository
{
    public IConnectionReferenceCollection Connections { get; }
    /// <summary>
    /// Picks the reference associated with the given peripheral.
    /// </summary>
    public IConnectionReference ConnectionFor( IBlePeripheral peripheral );
    /// <summary>
    /// removes all existing connection references from this saved collection
    /// </summary>
    public Task ClearAllConnections();
    /// <summary>
    /// Removes a single reference, unlike ClearAllConnections.
    /// </summary>
    public Task RemoveConnection( IConnectionReference connectionReference );
    internal Task AddConnection( IConnectionReference connectionReference );
    internal IConnectionReference UpdateConnectionReference( IBlePeripheral peripheral, IConnectionState newState );
    /// <summary>
    /// Invalidate and Reactivate are paired around environment changes and are kept internal to the
    /// library.
    /// </summary>
    internal Task Invalidate();
    internal Task Reactivate( CancellationToken token = default );
}
