/*
 * Gives MonitoringVector<TUnit> its operations: converting between the Raw, Normalized and
 * ThrowingAngleEquivalent units, and computing distance, average and absolute value within one
 * unit. The unit type parameter keeps vectors of different units apart at compile time, because
 * DistanceTo, Average and Abs take and return a single TUnit. The static MonitoringVector class
 * builds Normalized vectors from quality references, live monitoring values and the deviation
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.SpreadTestCalculation.Public;
using SpreaderToolbox.Models.Intern.ArgusXt;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Models
{
    public static class MonitoringVectorExtensions
    {
        // Converts MonitoringVector in units Raw - as in measurement from tramLine discs or shutter position - to the
        // monitoring unit Normalized that is specified as normalized skThrowingWidth and skThrowingAngle as used by the
        // monitoring service. Throwing distribution evaluation might return MonitoringVectors in both units depending on
        // from which input values they were created, so these conversions might occur at multiple times in the services.
        public static MonitoringVector<Normalized> ToNormalized(this MonitoringVector<Raw> vector, Discs spreadingDisc, ushort discSpeed)
        {
            var (width, angle) = vector;

            var skThrowingWidth = SkThrowingWidthCalculation.ToSk(spreadingDisc, discSpeed, width);
            var skThrowingAngle = SkThrowingAngleCalculation.ToSk(spreadingDisc, discSpeed, angle);

            return new MonitoringVector<Normalized>(skThrowingWidth, skThrowingAngle);
        }

        /// <summary>
        /// Works in the opposite direction to ToNormalized by calling the ToDisc counterparts of
        /// the same two calculations; pass the same disc and speed that produced the normalized
        /// vector.
        /// </summary>
        public static MonitoringVector<Raw> ToRaw(this MonitoringVector<Normalized> vector, Discs spreadingDisc, ushort discSpeed)
        {
            var (width, angle) = vector;

            var shutterPosWidth = SkThrowingWidthCalculation.ToDisc(spreadingDisc, discSpeed, width);
            var shutterPosAngle = SkThrowingAngleCalculation.ToDisc(spreadingDisc, discSpeed, angle);

            return new MonitoringVector<Raw>(shutterPosWidth, shutterPosAngle);
        }

        /// <summary>
        /// Only the width is converted, into its throwing-angle equivalent, while the angle passes
        /// through unchanged; both are narrowed to float before the new vector is built.
        /// </summary>
        public static MonitoringVector<ThrowingAngleEquivalent> ToThrowingAngleEquivalent(this MonitoringVector<Normalized> vector)
        {
            float distanceEquivalent = (float)XtDependencies.SkThrowingWidthToSkThrowingAngleEquivalent(vector.Width);
            float angle = (float)vector.Angle;
            return new MonitoringVector<ThrowingAngleEquivalent>(distanceEquivalent, angle);
        }

        /// <summary>
        /// Euclidean distance over the width and angle differences, e.g. (3, 4) to (0, 0) gives
        /// sqrt(9 + 16) = 5.
        /// </summary>
        public static double DistanceTo<TUnit>(this MonitoringVector<TUnit> a, MonitoringVector<TUnit> b) where TUnit : IMonitoringUnit, new()
        {
            double angleDif = a.Angle - b.Angle;
            double distDif = a.Width - b.Width;
            return Math.Sqrt(angleDif * angleDif + distDif * distDif);
        }

        /// <summary>
        /// Averages each component separately and enumerates the sequence twice; an empty sequence
        /// makes Enumerable.Average throw InvalidOperationException.
        /// </summary>
        public static MonitoringVector<TUnit> Average<TUnit>(this IEnumerable<MonitoringVector<TUnit>> vectors) where TUnit : IMonitoringUnit, new()
        {
            double avgWidth = vectors.Average(s => s.Width);
            double avgAngle = vectors.Average(s => s.Angle);
            return new MonitoringVector<TUnit>(avgWidth, avgAngle);
        }

        public static MonitoringVector<TUnit> Abs<TUnit>(this MonitoringVector<TUnit> vector) where TUnit : IMonitoringUnit, new()
        {
            double absWidth = Math.Abs(vector.Width);
            double absAngle = Math.Abs(vector.Angle);
            return new MonitoringVector<TUnit>(absWidth, absAngle);
        }
    }

    public static class MonitoringVector
    {
        /// <summary>
        /// A missing normalized width or angle on the reference becomes 0 rather than null.
        /// </summary>
        public static MonitoringVector<Normalized> FromReference(SpreadQualityReference reference)
            => Normalized(reference.normalizedThrowingWidthSk ?? 0, reference.normalizedThrowingAngleSk ?? 0);
        
        public static MonitoringVector<Normalized> FromValues(SpreaderMonitoringValue values)
            => Normalized(values.normalizedThrowingWidthSk ?? 0, values.normalizedThrowingAngleSk ?? 0);
        
        public static MonitoringVector<Normalized> FromDeviationThresholds(OnlineMonitoringSettings settings)
            => Normalized(settings.DeviationThrowingWidth, settings.DeviationDwellingTime);

        /// <summary>
        /// The in modifier passes the doubles by read-only reference; the result is always tagged
        /// Normalized.
        /// </summary>
        public static MonitoringVector<Normalized> Normalized(in double width, in double angle)
            => new MonitoringVector<Normalized>(width, angle);
    }

    public interface IMonitoringUnit
    {
        /// <summary>
        /// Default interface member returning the runtime type name, e.g. "Normalized" for a
        /// Normalized unit instance.
        /// </summary>
        public string Name => GetType().Name;
    }
}
