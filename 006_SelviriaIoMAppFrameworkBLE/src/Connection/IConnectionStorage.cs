namespace Selviria.IoM.AppFramework.BLE.Connection;

/// <summary>
/// Provides an associative store of saved <see cref="StoredConnection"/> values indexed by their unique id
/// </summary>
internal interface IConnectionStorage
{
    /// <summary>
    /// Returns every stored connection, keyed by Id; Remove and Persist use the same Id.
    /// </summary>
    public Task< IReadOnlyCollection< StoredConnection > > LoadAll();
    public Task Persist( StoredConnection connection );
    public Task Remove( Guid id );
    public Task Clear();
}
