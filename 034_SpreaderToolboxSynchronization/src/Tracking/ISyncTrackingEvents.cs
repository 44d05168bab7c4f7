/*
 * Supplies event name strings for a synchronization's start, success and failure.
 */
namespace SpreaderToolbox.Synchronization.Tracking
{
    public interface ISyncTrackingEvents
    {
        string Start { get; }
        string Success { get; }
        string Failed { get; }
    }
}
