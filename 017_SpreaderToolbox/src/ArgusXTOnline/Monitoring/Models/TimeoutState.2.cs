/*
 * Timeout states: OK, TIMEOUT, or UNKNOWN when neither applies.
 */
namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Models
{
    public enum TimeoutState
    {
        OK,
        TIMEOUT,
        UNKNOWN
    }
}
