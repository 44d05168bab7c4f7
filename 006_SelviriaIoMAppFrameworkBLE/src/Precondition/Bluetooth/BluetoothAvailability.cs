namespace Selviria.IoM.AppFramework.BLE.Precondition.Bluetooth;

public enum BluetoothAvailability
{
    /// <summary>
    /// <para>The availability was not determined yet</para>
    /// <para>Treat like UNAVAILABLE</para>
    /// </summary>
    UNKNOWN,
    /// <summary>
    /// <para>
    /// May occur when there is no feature for Bluetooth functionality
    /// </para>
    /// <para>
    /// Action: This OS-specific function is not supported
    /// </para>
    /// </summary>
    UNAVAILABLE,

    /// <summary>
    /// <para>
    /// Occurs when the application is not allowed to use Bluetooth
    /// </para>
    /// <para>
    /// Action: User must change the settings 
    /// </para>
    /// </summary>
    UNAUTHORIZED,

    /// <summary>
    /// Self-explanatory
    /// </summary>
    DISABLED,
    /// <summary>
    /// Only this value allows BLE to be used.
    /// </summary>
    ENABLED
}
