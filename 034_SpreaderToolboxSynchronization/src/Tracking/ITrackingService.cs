/*
 * Records a named event with optional string properties; properties may be null.
 */
using System.Collections.Generic;

#nullable enable

namespace SpreaderToolbox.Synchronization.Tracking
{
    public interface ITrackingService
    {
        void Track(string eventName, IDictionary<string, string>? properties = null);
    }
}
