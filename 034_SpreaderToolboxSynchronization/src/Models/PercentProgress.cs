using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace SpreaderToolbox.Synchronization.Models
{
    /// <summary>
    ///     A progress indicator value in percent (<c>0.0</c>-<c>1.0</c>).
    /// </summary>
    public readonly struct PercentProgress : IEquatable<PercentProgress>
    {
        public PercentProgress(float value)
        {
            // Out-of-range values throw here, so every arithmetic result below is range-checked
            // too.
            if (value is < 0 or > 1)
            {
                throw new ArgumentOutOfRangeException(nameof(value), value,
                    "A percent progress value has to be between 0 and 1 (inclusive)");
            }

            Value = value;
        }

        /// <summary>
        ///     Gets the precomputed percent progress value for <c>50%</c>.
        /// </summary>
        public static PercentProgress Half { get; } = new(0.5f);

        /// <summary>
        ///     Gets the precomputed percent progress value for <c>100%</c>.
        /// </summary>
        public static PercentProgress Full { get; } = new(1);

        /// <summary>
        ///     Gets the progress value as a floating point number between <c>0.0</c> (<c>0%</c>) to <c>1.0</c> (<c>100%
        ///     </c>)
        /// </summary>
        public float Value { get; }

        /// <inheritdoc />
        [ExcludeFromCodeCoverage]
        public override string ToString()
        {
            // "P" multiplies by 100, so 0.5 prints as 50 percent with invariant-culture digits and
            // symbol.
            return Value.ToString("P", CultureInfo.InvariantCulture);
        }

        /// <inheritdoc />
        public bool Equals(PercentProgress other)
        {
            // Exact float comparison, so 0.1 + 0.2 may not compare equal to a value built from
            // 0.3.
            return Value.Equals(other.Value);
        }

        /// <inheritdoc />
        public override bool Equals(object? obj)
        {
            return obj is PercentProgress other && Equals(other);
        }

        /// <inheritdoc />
        [ExcludeFromCodeCoverage]
        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        /// <summary>
        ///     Adds <paramref name="b"/> to <paramref name="a"/>, returning a new progress indicator value.
        /// </summary>
        /// <param name="a">The progress part to add <paramref name="b"/> to.</param>
        /// <param name="b">The progress to be added to <paramref name="a"/>.</param>
        /// <returns>A new progress value.</returns>
        public static PercentProgress operator +(PercentProgress a, PercentProgress b)
        {
            // Throws when the sum passes 1, e.g. 0.75 + 0.5 = 1.25.
            return new(a.Value + b.Value);
        }

        /// <summary>
        ///     Divides <paramref name="a"/> by <paramref name="b"/>, returning a new progress indicator value.
        /// </summary>
        /// <param name="a">The progress part to divide by <paramref name="b"/>.</param>
        /// <param name="b">The divisor.</param>
        /// <returns>A new progress value.</returns>
        public static PercentProgress operator /(PercentProgress a, float b)
        {
            // Full / 4 gives 0.25; a divisor below 1 can push the result over 1 and throw, and a
            // negative divisor throws as well.
            return new(a.Value / b);
        }

        /// <summary>
        ///     Determines whether the specified values are considered equal.
        /// </summary>
        /// <param name="a">The first value.</param>
        /// <param name="b">The second value.</param>
        /// <returns>A boolean that is <see langword="true"/> if the specified values are considered equal.</returns>
        public static bool operator ==(PercentProgress a, PercentProgress b)
        {
            return a.Equals(b);
        }

        /// <summary>
        ///     Determines whether the specified values are not considered equal.
        /// </summary>
        /// <param name="a">The first value.</param>
        /// <param name="b">The second value.</param>
        /// <returns>A boolean that is <see langword="true"/> if the specified values are not considered equal.</returns>
        public static bool operator !=(PercentProgress a, PercentProgress b)
        {
            return !a.Equals(b);
        }
    }
}
