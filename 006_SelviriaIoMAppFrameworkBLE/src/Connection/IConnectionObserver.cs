namespace Selviria.IoM.AppFramework.BLE.Connection;

/// <summary>
/// Describes the methods which are called whenever an appropriate <see cref="IConnectionState" /> is current.
/// <para>
/// The purpose of this interface is to allow the user of this library to control it's business logic without
/// having to explicit deal with the actual current state (which is theoretically bound to a different thread too)
/// </para>
/// <para>
/// Be careful, that the state that you are interacting with here might change at any moment, of course.
/// So let the application run smoothly and rathern dismiss data than cause crashes or undefined behaviour!
/// </para>
/// </summary>
public interface IConnectionObserver
{
    /// <summary>
    /// Called for each reference whose target becomes connected; the state may already be stale
    /// when used.
    /// </summary>
    public void OnConnected( IConnectionReference reference, IConnected connected );
    public void OnConnecting( IConnectionReference reference, IConnecting connecting );
    public void OnDisconnecting( IConnectionReference reference, IDisconnecting disconnecting );
    public void OnDisconnected( IConnectionReference reference, IDisconnected disconnected );
    /// <summary>
    /// Called once the reference no longer exists; no state object is passed because none remains.
    /// </summary>
    public void OnDestroyed( IConnectionReference reference );
}
