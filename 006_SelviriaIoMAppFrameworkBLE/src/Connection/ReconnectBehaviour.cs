namespace Selviria.IoM.AppFramework.BLE.Connection;

/// <summary>
/// How an disconnected peripheral should be handled if it is out of range
/// </summary>
internal enum ReconnectBehaviour
{
    /// <summary>
    /// AUTOMATIC tries to reconnect; MANUAL waits for the user.
    /// </summary>
    AUTOMATIC,
    MANUAL
}
