/*
 * Byte-backed connection states with explicit values 0 to 3, in declared order.
 */
namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Models
{
    public enum OnlineMonitoringConnectionState : byte
    {
        FEATURE_DEACTIVATED = 0,
        BLUETOOTH_DISCONNECTED = 1,
        ESTABLISHING_CONNECTION = 2, 
        ACTIVE = 3
    }
}
