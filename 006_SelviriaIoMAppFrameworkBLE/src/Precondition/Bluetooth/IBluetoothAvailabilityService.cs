namespace Selviria.IoM.AppFramework.BLE.Precondition.Bluetooth;

/// <summary>
/// Abstraction of the underlying operating system's bluetooth adapter feature
/// (enabled, disabled, permitted or not to use). System-wide component which is shared
/// and not specific to the current application context.
/// <para>
/// The purpose of this service is to provide a functionality, which allows to monitor and save the current status of the underlying bluetooth stack
/// of the operating system. Whenever such status changes, an event <see cref="StatusChanged" /> is thrown. In case the application was not
/// able to access the bluetooth stack appropriately, an error-message is returned as well (which is not issued mostly and is just a fallback)
/// </para>
/// </summary>
public interface IBluetoothAvailabilityService
{
    /// <summary>
    /// Event denoting a system-wide Bluetooth status change.
    /// </summary>
    public event EventHandler< BluetoothAvailabilityChangedEventArgs >? StatusChanged;

    /// <summary>
    /// The stack status, i.e. whether it is enabled, authorized etc
    /// </summary>
    public BluetoothAvailability Status { get; }

    /// <summary>
    /// Whether the information about service is not updated yet and it is currently making an effort to figure it out
    /// </summary>
    public bool  IsInitializing { get; }

    /// <summary>
    /// Whether the application is allowed to use Bluetooth according to
    /// the current application properties
    /// </summary>
    public bool IsAuthorized { get; }

    /// <summary>
    /// Whether the feature and hardware for bluetooth is supported
    /// </summary>
    public bool IsAvailable { get; }

    /// <summary>
    /// Enabled in <i>OS Settings app</i>
    /// </summary>
    public bool IsEnabled { get; }
}
