/*
 * Sends each tracked event and its optional properties straight to App Center Analytics, with no
 * buffering or filtering here.
 */
using System.Diagnostics.CodeAnalysis;

namespace SpreaderToolbox.Synchronization.Tracking;

[ExcludeFromCodeCoverage]
public sealed class AppCenterAnalyticsTrackingService : ITrackingService
{
    public void Track(string eventName, IDictionary<string, string>? properties = null)
    {
        Microsoft.AppCenter.Analytics.Analytics.TrackEvent(eventName, properties);
    }
}
