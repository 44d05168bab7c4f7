using System;

namespace SpreaderToolbox.ProductDatabase.Mappings
{
    /// <summary>
    /// A null-capable value that can contain an inner fallback in case the value itself is null.
    /// </summary>
    /// <typeparam name="T">The type of the contained value.</typeparam>
    internal readonly struct ValueOrFallback<T> : IEquatable<ValueOrFallback<T>> 
        where T : struct, IConvertible
    {
        public T? Value { get; }
        public T Fallback { get; }

        /// <summary>
        /// Both parts are stored unresolved, so callers can still tell an explicit value from the
        /// fallback.
        /// </summary>
        public ValueOrFallback(T? value, T fallback)
        {
            Value = value;
            Fallback = fallback;
        }

        /// <summary>
        /// Returns the value if it is not <c>null</c>, otherwise returns the fallback value.
        /// </summary>
        public T Resolve()
            => Value.HasValue ? Value.GetValueOrDefault() : Fallback;

        /// <summary>
        /// A null Value prints as empty text, e.g. " (defaults to 5)".
        /// </summary>
        public override string ToString() => $"{Value} (defaults to {Fallback})";

        #region Equality
        /// <summary>
        /// Compares both fields, not the resolved result: (null, 5) and (5, 5) both resolve to 5
        /// yet are unequal.
        /// </summary>
        public bool Equals(ValueOrFallback<T> other)
            => Value.Equals(other.Value) && Fallback.Equals(other.Fallback);
        public override bool Equals(object obj)
            => obj is ValueOrFallback<T> other && Equals(other);
        public override int GetHashCode()
            => HashCode.Combine(Value, Fallback);
        public static bool operator ==(ValueOrFallback<T> left, ValueOrFallback<T> right)
            => left.Equals(right);
        public static bool operator !=(ValueOrFallback<T> left, ValueOrFallback<T> right)
            => !left.Equals(right);
        #endregion
    }
}
