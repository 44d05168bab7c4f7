/*
 * Represents an entity version as a state plus a numeric value, so that a real version can be told
 * apart from one that is unknown or missing. Ordering compares the state first and the value
 * second, so every normal version sorts above both special states. The two UNSPECIFIED constants
 * are ordinary normal versions at the ends of the uint range, not separate states. Equality,
 * hashing and comparison all use the same two fields, so they stay consistent with each other.
 */
using System;
using System.Globalization;

namespace SpreaderToolbox.Synchronization.Entities
{
    public readonly struct EntityVersion: IEquatable<EntityVersion>, IComparable<EntityVersion>
    {
        /// <summary>
        /// CompareTo ranks versions by these byte values, UNKNOWN below MISSING below NORMAL, so
        /// reordering or renumbering them changes every comparison.
        /// </summary>
        private enum State: byte 
        { 
            UNKNOWN = 0, 
            MISSING = 1, 
            /// <summary>
            /// Specifies a normal version with a specific value
            /// </summary>
            NORMAL = 2 
        }

        private const uint VALUE_UNSPECIFIED_HIGHEST = UInt32.MaxValue;
        /// <summary>
        /// Because these are ordinary values, new EntityVersion(0) equals UNSPECIFIED_LOWEST and
        /// prints as "UNSPECIFIED_LOWEST", and new EntityVersion(uint.MaxValue) equals
        /// UNSPECIFIED_HIGHEST.
        /// </summary>
        private const uint VALUE_UNSPECIFIED_LOWEST = 0;

        /// <summary>
        /// The special states always carry value 0, so default(EntityVersion) has state 0 and
        /// equals UNKNOWN.
        /// </summary>
        public static readonly EntityVersion UNKNOWN = new(State.UNKNOWN, 0);
        public static readonly EntityVersion MISSING = new(State.MISSING, 0);
        public static readonly EntityVersion UNSPECIFIED_HIGHEST = new(State.NORMAL, VALUE_UNSPECIFIED_HIGHEST);
        public static readonly EntityVersion UNSPECIFIED_LOWEST = new(State.NORMAL, VALUE_UNSPECIFIED_LOWEST);



        private readonly State state;
        private readonly uint value;

        public EntityVersion(uint value)
            :this(State.NORMAL, value)
        {

        }

        private EntityVersion(State state, uint value)
        {
            this.state = state;
            this.value = value;
        }

        public override string ToString()
        {
            // The inner value switch is reached only for NORMAL, so the UNSPECIFIED names appear
            // only for normal versions.
            return state switch
            {
                State.UNKNOWN => "UNKNOWN",
                State.MISSING => "MISSING",
                _ => value switch
                {
                    VALUE_UNSPECIFIED_LOWEST => "UNSPECIFIED_LOWEST",
                    VALUE_UNSPECIFIED_HIGHEST => "UNSPECIFIED_HIGHEST",
                    _ =>  value.ToString(CultureInfo.InvariantCulture)
                }
            };
        }

        public static implicit operator EntityVersion(uint value)
        {
            return new EntityVersion(value);
        }

        /// <summary>
        /// True for both UNSPECIFIED constants as well, since they are normal versions.
        /// </summary>
        public bool IsSet => state == State.NORMAL;



        public bool Equals(EntityVersion other)
        {
            return state == other.state && value == other.value;
        }
        public override bool Equals(object? obj)
        {
            return obj is EntityVersion entity && Equals(entity);
        }
        public override int GetHashCode()
        {
            return HashCode.Combine(state, value);
        }

        public static bool operator ==(EntityVersion left, EntityVersion right)
        {
            return left.Equals(right);
        }
        public static bool operator !=(EntityVersion left, EntityVersion right)
        {
            return !left.Equals(right);
        }


        #region Comparison
        public int CompareTo(EntityVersion other)
        {
            // Example: MISSING compared with new EntityVersion(5) gives state 1 against 2, a
            // negative result, whatever the values. Two normal versions, such as 3 and 7, fall
            // through to the numeric comparison.
            var result = state.CompareTo(other.state);
            if (result != 0)
                return result;

            return value.CompareTo(other.value);
        }

        public static bool operator <(EntityVersion left, EntityVersion right)
        {
            return left.CompareTo(right) < 0;
        }

        public static bool operator <=(EntityVersion left, EntityVersion right)
        {
            return left.CompareTo(right) <= 0;
        }

        public static bool operator >(EntityVersion left, EntityVersion right)
        {
            return left.CompareTo(right) > 0;
        }

        public static bool operator >=(EntityVersion left, EntityVersion right)
        {
            return left.CompareTo(right) >= 0;
        }
        #endregion Comparison
    }
}
