/*
 * Maps a synchronization identifier to the fixed start, success and failure event names used for
 * tracking. ForIdentifier first compares the identifier against the three singleton groups by
 * equality, then tests the machine-profile and diary families by predicate, and the first match
 * wins. Any identifier outside these five cases raises ArgumentException. Each nested class only
 * returns constant strings, so a new instance per call carries no state.
 */
using System;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization.Tracking {
    public static class TrackingEvents {
        public static ISyncTrackingEvents ForIdentifier(Identifiable identifiable) {
            if (identifiable.Equals(ContentGroup.Basic)) {
                return new BasicSync();
            }

            if (identifiable.Equals(ContentGroup.DailyCheck)) {
                return new DailyCheck();
            }

            if (identifiable.Equals(ContentGroup.SpreadTableCountries)) {
                return new SpreadTableCountrySync();
            }

            if (ContentGroup.IsMachineProfile(identifiable)) {
                // Inside this class the simple name resolves to the nested
                // TrackingEvents.MachineProfile, not to the model type.
                return new MachineProfile();
            }

            if (ContentGroup.IsDiary(identifiable)) {
                return new Diary();
            }

            throw new ArgumentException($"Can't find tracking events for unknown identifier {identifiable}");
        }

        public sealed class DailyCheck : ISyncTrackingEvents {
            public string Start => "daily check started";
            public string Success => "daily check finished successfully";
            public string Failed => "daily check failed";
        }

        public sealed class BasicSync : ISyncTrackingEvents {
            public string Start => "basic sync started";
            public string Success => "basic sync finished successfully";
            public string Failed => "basic sync failed";
        }

        public sealed class SpreadTableCountrySync : ISyncTrackingEvents {
            public string Start => "spread table country sync started";
            public string Success => "spread table country sync finished successfully";
            public string Failed => "spread table country sync failed";
        }

        public sealed class MachineProfile : ISyncTrackingEvents {
            public string Start => "machine profile sync started";
            public string Success => "machine profile sync finished successfully";
            public string Failed => "machine profile sync failed";
        }

        public sealed class Diary : ISyncTrackingEvents {
            public string Start => "diary sync started";
            public string Success => "diary sync finished successfully";
            public string Failed => "diary sync failed";
        }
    }
}
