/*
 * Records an exception as a tracking event by writing its type's full name and its message into
 * the property dictionary. When the caller passes a dictionary, that same dictionary is modified,
 * and any existing entries under these two keys are overwritten.
 */
using System;
using System.Collections.Generic;

namespace SpreaderToolbox.Synchronization.Tracking {
    public static class TrackingServiceExtensions {
        public static void TrackException(this ITrackingService trackingService, string eventName, Exception exception, IDictionary<string, string>? additionalProperties = null) {
            var properties = additionalProperties ?? new Dictionary<string, string>();
            properties["exception type"] = exception.GetType().FullName!;
            properties["exception message"] = exception.Message;

            trackingService.Track(eventName, properties);
        }
    }
}
