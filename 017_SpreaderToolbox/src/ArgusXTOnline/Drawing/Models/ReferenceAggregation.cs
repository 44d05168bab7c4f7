/*
 * Holds one reference signature as six members that are set once in the constructor and never
 * changed. Two instances count as equal when all six members match, with the lists compared
 * element by element in order. The hash uses the vectors, the mode and the list counts only, so
 * equal instances always hash alike. Both operators route through the static object.Equals.
 */
using System.Collections.Generic;
using System.Linq;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;
using SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Models;
using SpreaderToolbox.Models.Intern.ArgusXt;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;

namespace SpreaderToolbox.ArgusXTOnline.Drawing.Models
{
    /// <summary>
    /// Eine Referenzsignatur, die einen Zustand der Maschine repräsentiert
    /// </summary>
    public sealed class ReferenceAggregation : System.IEquatable<ReferenceAggregation>
    {
        public MonitoringVector<ThrowingAngleEquivalent> Percentile { get; }

        public IReadOnlyList<SpreadQualityReference> SpreadQualityReferences { get; }

        public IReadOnlyList<SpreaderMonitoringValue> Tramlines { get; }

        public MachineWorkingMode WorkingMode { get; }

        public MonitoringVector<Normalized> PT1Value { get; }

        public IReadOnlyList<MonitoringVector<Normalized>> Samples { get; }

        /// <summary>
        /// Arguments are stored as given, without copies or null checks. Equals and GetHashCode
        /// dereference the three lists, so these must be non-null.
        /// </summary>
        public ReferenceAggregation(
            MonitoringVector<ThrowingAngleEquivalent> percentile,
            IReadOnlyList<SpreadQualityReference> spreadQualityReferences,
            IReadOnlyList<SpreaderMonitoringValue> tramlines,
            MachineWorkingMode workingMode,
            MonitoringVector<Normalized> pt1Value,
            IReadOnlyList<MonitoringVector<Normalized>> samples)
        {
            Percentile = percentile;
            SpreadQualityReferences = spreadQualityReferences;
            Tramlines = tramlines;
            WorkingMode = workingMode;
            PT1Value = pt1Value;
            Samples = samples;
        }

        public bool Equals(ReferenceAggregation other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // SequenceEqual is order-sensitive and uses each element's own Equals, so lists
            // holding [a, b] and [b, a] make the aggregations unequal.
            return Percentile.Equals(other.Percentile)
                && SpreadQualityReferences.SequenceEqual(other.SpreadQualityReferences)
                && Tramlines.SequenceEqual(other.Tramlines)
                && WorkingMode == other.WorkingMode
                && PT1Value == other.PT1Value
                && Samples.SequenceEqual(other.Samples);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // The type pattern sends any non-ReferenceAggregation object to false before the typed
            // Equals runs.
            return obj is ReferenceAggregation a && Equals(a);
        }

        public override int GetHashCode()
        {
            // Only list counts enter the hash. Two aggregations with three samples each, differing
            // in one sample's values, share a hash yet compare unequal.
            return System.HashCode.Combine(Percentile, SpreadQualityReferences.Count, Tramlines.Count, (int)WorkingMode, PT1Value, Samples.Count);
        }

        public static bool operator ==(ReferenceAggregation left, ReferenceAggregation right)
        {
            // object.Equals returns true for two nulls and false for one null. Otherwise it calls
            // left's overridden Equals.
            return Equals(left, right);
        }

        public static bool operator !=(ReferenceAggregation left, ReferenceAggregation right)
        {
            return !Equals(left, right);
        }
    }
}
