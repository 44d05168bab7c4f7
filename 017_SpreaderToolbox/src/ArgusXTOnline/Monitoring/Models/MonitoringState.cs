/*
 * Three monitoring states, from device disconnected to monitoring active.
 */
namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Models
{
    public enum MonitoringState
    {
        DEVICE_DISCONNECTED,
        DEVICE_CONNECTED,
        MONITORING_ACTIVE
    }
}
