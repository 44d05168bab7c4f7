/*
 * Describes one anomaly detection result: an anomaly kind, an alarm message, whether a spread
 * quality test is advised, and a creation timestamp. Factory methods build the common
 * combinations. Equality and hashing use only the anomaly and the message, so alarms created at
 * different moments or with different test advice compare equal.
 */
using System;
using Selviria.IoM.AppFramework.Core.Timers;
using SpreaderToolbox.ArgusXTOnline.Communication.Models;

namespace SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Models
{
    public class AnomalyAlarm : IEquatable<AnomalyAlarm?>
    {
        public AnomalyValue Anomaly { get; }
        public AlarmMessageValue Message { get; }

        /// <summary>
        /// Gets whether a spread quality test (spread bed test) should be performed when the anomaly is
        /// detected. If false, then the conclusion from the test is known (i. e. the standard program will
        /// be used).
        /// </summary>
        public bool RecommendSpreadQualityTest { get; }
        public DateTimeOffset CreatedAt { get; }

        /// <summary>
        /// CreatedAt is read once from the shared TimeSource here, so an alarm keeps the time it
        /// was built, not the time it is raised or compared.
        /// </summary>
        public AnomalyAlarm(AnomalyValue anomaly, AlarmMessageValue message, bool recommendSpreadQualityTest)
        {
            Anomaly = anomaly;
            Message = message;
            RecommendSpreadQualityTest = recommendSpreadQualityTest;
            CreatedAt = TimeSource.UtcNow;
        }

        public static AnomalyAlarm None(AnomalyValue anomaly = AnomalyValue.NONE)
        {
            return new(anomaly, AlarmMessageValue.NONE, false);
        }

        public static AnomalyAlarm InSpreadPattern()
        {
            return new AnomalyAlarm(AnomalyValue.PERMANENT, AlarmMessageValue.ANOMALY_IN_SPREADPATTERN, true);
        }

        /// <summary>
        /// Because equality skips the test recommendation, this and None() with the same anomaly
        /// are equal even though only this one advises a test.
        /// </summary>
        public static AnomalyAlarm NoneWithSpreadQualityTestRecommendation(
            AnomalyValue anomaly = AnomalyValue.NONE)
        {
            return new(anomaly, AlarmMessageValue.NONE, true);
        }

        public override string ToString()
        {
            string phrase = RecommendSpreadQualityTest ? "recommended" : "not recommended";
            return $"{Anomaly} anomaly, {Message} alarm, spread quality test {phrase}";
        }

        /// <summary>
        /// RecommendSpreadQualityTest is not compared either. Only Anomaly and Message decide
        /// equality, which keeps this consistent with GetHashCode.
        /// </summary>
        public bool Equals(AnomalyAlarm? other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Ignore `CreatedAt`
            return Anomaly == other.Anomaly
                   && Message == other.Message;
        }

        public override bool Equals(object? obj)
        {
            if (obj is null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            if (obj is not AnomalyAlarm alarm)
                return false;

            return Equals(alarm);
        }

        public override int GetHashCode()
        {
            // Ignore `CreatedAt`.
            return HashCode.Combine((int)Anomaly, (int)Message);
        }

        /// <summary>
        /// object.Equals returns true for two nulls and false for one null, and otherwise calls the
        /// overridden Equals(object).
        /// </summary>
        public static bool operator ==(AnomalyAlarm? left, AnomalyAlarm? right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(AnomalyAlarm? left, AnomalyAlarm? right)
        {
            return !object.Equals(left, right);
        }

        /// <summary>
        /// Static and shared by every alarm; replacing it changes CreatedAt only for alarms
        /// constructed afterwards.
        /// </summary>
        internal static ITimeSource TimeSource { get; set; } = new DateTimeOffsetTimeSource();
    };
}
