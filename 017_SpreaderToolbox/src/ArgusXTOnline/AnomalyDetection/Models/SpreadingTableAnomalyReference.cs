/*
 * Builds reference points for spreading-table anomaly detection, each holding a normalized
 * monitoring vector, its quality, source, creation time and its distance from a given percentile
 * vector. ListFrom filters the raw references, computes their distances and sorts them ascending
 * into an immutable List, so Nearest is simply the first entry. InRange and TryGetNewestInRange
 * then pick entries within a distance threshold, the latter returning the latest one by
 * CreatedAtComparer.
 */
using SpreaderToolbox.ArgusXTOnline.Extensions;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;
using SpreaderToolbox.Models.Intern.ArgusXt;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using DistributionQuality = SpreaderToolbox.Models.Intern.ArgusXt.DistributionQuality;

namespace SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Models
{
    public readonly struct SpreadingTableAnomalyReference : IEquatable<SpreadingTableAnomalyReference>
    {
        public DateTimeOffset CreatedAt { get; }
        public MonitoringVector<Normalized> Value { get; }
        public DistributionQuality Quality { get; }
        public QualitySource Source { get; }
        /// <summary>
        /// Measured in throwing-angle-equivalent space against the percentile, not between
        /// normalized values; lower means closer.
        /// </summary>
        public double Distance { get; }

        public SpreadingTableAnomalyReference(in DateTimeOffset createdAt, in MonitoringVector<Normalized> value, in DistributionQuality quality, in QualitySource source, in double distance)
        {
            CreatedAt = createdAt;
            Value = value;
            Quality = quality;
            Source = source;
            Distance = distance;
        }

        public override string ToString() => $"{Value} with {Quality} quality, created at {CreatedAt:g} from source {Source} with distance {Distance}";

        public bool Equals(SpreadingTableAnomalyReference other) => CreatedAt.Equals(other.CreatedAt) && Value.Equals(other.Value) && Quality == other.Quality && Source == other.Source && Math.Abs(Distance - other.Distance) < double.Epsilon;

        public override bool Equals(object obj) => obj is SpreadingTableAnomalyReference reference && Equals(reference);

        public override int GetHashCode() => HashCode.Combine(CreatedAt, Value, Quality, Source, Distance);

        public static bool operator ==(SpreadingTableAnomalyReference left, SpreadingTableAnomalyReference right) => left.Equals(right);

        public static bool operator !=(SpreadingTableAnomalyReference left, SpreadingTableAnomalyReference right) => !left.Equals(right);

        /// <summary>
        /// Drops references whose createdAt is not after DateTime.MinValue, whose normalized
        /// throwing angle or width is default, or whose quality is Unknown. An empty or fully
        /// filtered input yields an empty List whose Nearest is null.
        /// </summary>
        public static List ListFrom(IEnumerable<SpreadQualityReference> references, MonitoringVector<ThrowingAngleEquivalent> percentile)
        {
            return new List
            (
                references.
                    Where(reference => reference.createdAt > DateTime.MinValue && reference.normalizedThrowingAngleSk != default && reference.normalizedThrowingWidthSk != default && reference.distributionQuality != DistributionQuality.Unknown).
                    Select(reference => CreateReference(percentile, reference)).
                    OrderBy(reference => reference.Distance).
                    ToImmutableArray()
            );
        }

        private static SpreadingTableAnomalyReference CreateReference(MonitoringVector<ThrowingAngleEquivalent> percentile, SpreadQualityReference reference)
        {
            // The vector is converted to throwing-angle equivalents first so it shares units with
            // percentile; the stored Value below stays normalized.
            var deviation = MonitoringVector.FromReference(reference)
                .ToThrowingAngleEquivalent()
                .DistanceTo(percentile);


            var createdAt = new DateTimeOffset(reference.createdAt);
            var value = MonitoringVector.FromReference(reference);
            var quality = reference.distributionQuality;
            var source = reference.qualitySource;
            return new SpreadingTableAnomalyReference(in createdAt, in value, in quality, in source, in deviation);
        }

        public class List : IReadOnlyList<SpreadingTableAnomalyReference>
        {
            private readonly ImmutableArray<SpreadingTableAnomalyReference> _references;

            /// <summary>
            /// Only this assembly or derived types can build a List; ListFrom passes an array
            /// already sorted by Distance, which Nearest relies on.
            /// </summary>
            protected internal List(ImmutableArray<SpreadingTableAnomalyReference> references)
            {
                _references = references;
            }

            public IEnumerator<SpreadingTableAnomalyReference> GetEnumerator() => ((IEnumerable<SpreadingTableAnomalyReference>)_references).GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

            public int Count => _references.Length;

            public SpreadingTableAnomalyReference this[int index] => _references[index];

            public override string ToString() => $"{Count} entries";

            /// <summary>
            /// The smallest distance because of ListFrom's ordering.
            /// </summary>
            public SpreadingTableAnomalyReference? Nearest => _references.Length > 0 ? (SpreadingTableAnomalyReference?)_references[0] : null;

            /// <summary>
            /// The threshold is inclusive. For distances 0.2, 0.5 and 1.3 and a threshold of 0.5,
            /// the first two come back, still in distance order.
            /// </summary>
            public IReadOnlyCollection<SpreadingTableAnomalyReference> InRange(float distance)
            {
                return _references.Where(reference => reference.Distance <= distance).ToImmutableList();
            }

            /// <summary>
            /// Distance only gates the candidates; among those in range the latest CreatedAt wins,
            /// not the nearest. Returns false with a default struct when none qualify.
            /// </summary>
            public bool TryGetNewestInRange(float distance, out SpreadingTableAnomalyReference newestReference)
            {
                var references = InRange(distance);
                if (references.Count == 0)
                {
                    newestReference = default;
                    return false;
                }
                newestReference = references.HavingMax(new CreatedAtComparer());
                return true;
            }
        }
        
        /// <summary>
        /// Compares CreatedAt alone; DateTimeOffset compares the underlying instants, so differing
        /// offsets do not distort the order.
        /// </summary>
        public sealed class CreatedAtComparer : IComparer<SpreadingTableAnomalyReference>
        {
            public int Compare(SpreadingTableAnomalyReference x, SpreadingTableAnomalyReference y)
            {
                return x.CreatedAt.CompareTo(y.CreatedAt);
            }
        }
    }
}
