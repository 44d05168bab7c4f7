using System;

namespace SpreaderToolbox.ProductDatabase.Validation
{
    /// <summary>
    /// A range is used to validate a numeric value against a maximum or minimum value
    /// </summary>
    public readonly struct Range : IEquatable<Range>
    {
        /// <summary>
        /// Creates a new instance of a range struct
        /// </summary>
        /// <param name="min">Minimum value</param>
        /// <param name="max">Maximum value</param>
        /// <param name="requiresValue">`true` if the value must not be <see langword="null"/>, `false` otherwise</param>
        /// <example>
        /// var tonnageRange = new Range(0, int.MaxValue, false);
        /// var speedRancge = new Range(0, 100);
        /// </example>
        public Range(decimal min, decimal max, bool requiresValue = false)
        {
            // Nothing requires min to be at most max. If min is above max, no value passes.
            Min = min;
            Max = max;
            RequiresValue = requiresValue;
        }

        /// <summary>
        /// The minimum value
        /// </summary>
        public decimal Min { get; }

        /// <summary>
        /// The maximum value
        /// </summary>
        public decimal Max { get; }

        /// <summary>
        /// Wheter or not the value must be set. If `true`, the validation returns `false` if the value to check is <see langword="null"/>
        /// </summary>
        /// <see cref="IsValid(decimal?)" />
        public bool RequiresValue { get; }

        /// <summary>
        /// Checks if the provided value is in the valid range
        /// </summary>
        /// <param name="value">Value to check</param>
        /// <returns><c>true</c> if the value is valid (its inside the defined range), <c>false</c> otherwise.</returns>
        public bool IsValid(int? value) => IsValid((decimal?)value);

        /// <summary>
        /// Checks if the provided value is in the valid range
        /// </summary>
        /// <param name="value">Value to check</param>
        /// <returns><c>true</c> if the value is valid (its inside the defined range), <c>false</c> otherwise.</returns>
        public bool IsValid(double? value) => IsValid((decimal?)value);

        /// <summary>
        /// Checks if the provided value is in the valid range
        /// </summary>
        /// <param name="value">Value to check</param>
        /// <returns><c>true</c> if the value is valid (its inside the defined range), <c>false</c> otherwise.</returns>
        public bool IsValid(decimal? value)
        {
            // A missing value passes only when no value is required. A required but missing value
            // falls through to the range check.
            if (!value.HasValue && !RequiresValue) { return true; }

            // Lifted comparisons with null are false, so a missing required value fails here. Both
            // limits are inclusive: with [0, 100], 0 and 100 pass and 100.5 fails.
            return value >= Min && value <= Max;
        }

        /// <summary>
        /// Returns a string representation of the current settings
        /// </summary>
        public override string ToString()
        {
            if (RequiresValue)
                return $"[{Min}, {Max}] (value is required)";

            return $"[{Min}, {Max}] (value is not required)";
        }


        /// <inheritdoc />
        public bool Equals(Range other)
        {
            // Decimal equality ignores trailing zeros, so Range(1.0m, 2m) equals Range(1m, 2.00m).
            return Min == other.Min && Max == other.Max && RequiresValue == other.RequiresValue;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            // Only a boxed Range can match. Null or any other type gives false.
            return obj is Range other && Equals(other);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // This must combine exactly the fields that Equals compares, so equal ranges hash
            // alike.
            return HashCode.Combine(Min, Max, RequiresValue);
        }

        /// <summary>
        /// Compares two ranges to check if their values are equal
        /// </summary>
        /// <returns><c>true</c> if the ranges are equal, <c>false</c> otherwise</returns>
        public static bool operator ==(Range left, Range right)
        {
            // A default Range is [0, 0] with no value required, so it equals new Range(0, 0).
            return left.Equals(right);
        }

        /// <summary>
        /// Compares two ranges to check if their values are not equal
        /// </summary>
        /// <returns><c>true</c> if the ranges are not equal, <c>false</c> otherwise</returns>
        public static bool operator !=(Range left, Range right)
        {
            return !left.Equals(right);
        }
    }
}
