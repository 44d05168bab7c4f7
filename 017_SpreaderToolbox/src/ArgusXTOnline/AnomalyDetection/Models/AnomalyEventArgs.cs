/*
 * Carries an anomaly alarm as event data and exposes the alarm's anomaly kind directly. Equality,
 * hashing and text all defer to the wrapped alarm, so two event args are equal whenever their
 * alarms match on anomaly and message.
 */
using System;
using SpreaderToolbox.ArgusXTOnline.Communication.Models;

namespace SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Models
{
    public class AnomalyEventArgs : EventArgs, IEquatable<AnomalyEventArgs?>
    {
        public AnomalyEventArgs(AnomalyAlarm alarm)
        {
            Alarm = alarm;
        }

        public AnomalyAlarm Alarm { get; }
        public AnomalyValue Anomaly => Alarm.Anomaly;

        public override string ToString()
        {
            return Alarm.ToString();
        }

        public bool Equals(AnomalyEventArgs? other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Uses the alarm's == operator, which treats two null alarms as equal and ignores
            // creation time and test advice.
            return Alarm == other.Alarm;
        }

        public override bool Equals(object? obj)
        {
            if (obj is null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            return obj is AnomalyEventArgs args && Equals(args);
        }

        public override int GetHashCode()
        {
            return Alarm.GetHashCode();
        }

        /// <summary>
        /// Goes through object.Equals, so null operands are settled before the overridden
        /// Equals(object) is reached.
        /// </summary>
        public static bool operator ==(AnomalyEventArgs? left, AnomalyEventArgs? right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(AnomalyEventArgs? left, AnomalyEventArgs? right)
        {
            return !object.Equals(left, right);
        }
    };
}
