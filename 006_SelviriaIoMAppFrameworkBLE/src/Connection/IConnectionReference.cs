using Plugin.BLE.Abstractions.Contracts;

namespace Selviria.IoM.AppFramework.BLE.Connection;

/// <summary>
/// wrapper for device and current connection state
/// </summary>
public interface IConnectionReference
{
    /// <summary>
    /// occurs whenever the current target (i.e. the connection <see cref="IConnectionState"/>) changes, it represents the state of the real connection  
    /// </summary>
    /// <seealso cref="Connection"/>
    public event EventHandler< ConnectionStateEventArgs > TargetChanged;
    public Guid Id { get; }
    public IBlePeripheral Peripheral { get; }
    public IConnectionState Target { get; }
    /// <summary>
    /// Runs only the callback that matches the current target state; a null callback skips that
    /// state.
    /// </summary>
    public Task For( Func< IDisconnected, Task >? disconnected = null, Func< IConnecting, Task >? connecting = null, Func< IConnected, Task >? connected = null, Func< IDisconnecting, Task >? disconnecting = null );
    public bool IsFor( IDevice device );
    public bool IsFor( IBlePeripheral peripheral );
    /// <summary>
    /// Internal so that only the library moves a reference between states, raising TargetChanged.
    /// </summary>
    internal void UpdateTarget( IConnectionState connectionState );
    internal Task< IConnectionReference > Connect( ConnectTransitionOptions connectTransitionOptions, CancellationToken cancellationToken = default );
    /// <summary>
    /// Reuses the stored peripheral, unlike Connect, which takes a transition reason.
    /// </summary>
    internal Task< IConnectionReference > Reconnect( CancellationToken cancellationToken = default );
}
