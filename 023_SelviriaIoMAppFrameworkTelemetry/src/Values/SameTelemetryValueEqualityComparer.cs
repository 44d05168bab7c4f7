using System;
using System.Collections.Generic;
using System.Linq;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Values
{
    /// <summary>
    ///     Compares an arbitrary value that implements <see cref="ITelemetryValue"/> with another that
    ///     implements the same type (they must implement the same <see cref="ISignalValue{T}"/>).
    /// </summary>
    internal sealed class SameTelemetryValueEqualityComparer : IEqualityComparer<ITelemetryValue>
    {
        private static readonly Type OPEN_GENERIC = typeof(ISignalValue<>);

        /// <summary>
        /// True when the type implements ISignalValue&lt;T&gt; for any T; the comparer needs this
        /// before reading Value dynamically.
        /// </summary>
        private static bool ImplementsTelemetryValueGeneric(Type type)
        {
            return type.GetInterfaces().Any(@interface =>
                @interface.IsGenericType &&
                @interface.GetGenericTypeDefinition() == OPEN_GENERIC);
        }

        /// <inheritdoc />
        public bool Equals(ITelemetryValue x, ITelemetryValue y)
        {
            // Covers both null and the same instance, so two nulls compare equal.
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;
            // These types must both be ISignalValue<T> for the same T, and then call Equals().
            Type xType = x.GetType();
            Type yType = y.GetType();
            // A value outside ISignalValue<T> has no Value to compare, so this throws rather than
            // return false.
            if (!ImplementsTelemetryValueGeneric(xType))
            {
                throw new InvalidOperationException("Can't compare telemetry value of non-generic type " + xType.FullName);
            }
            if (!ImplementsTelemetryValueGeneric(yType))
            {
                throw new InvalidOperationException("Can't compare telemetry value of non-generic type " + yType.FullName);
            }
            // Different concrete types are unequal even if their values would match.
            if (xType != yType)
            {
                return false;
            }
            // Value's type is known only at run time, so dynamic binding picks the Equals of the
            // concrete T.
            dynamic left  = x;
            dynamic right = y;
            return left.Value.Equals(right.Value);
        }

        /// <inheritdoc />
        public int GetHashCode(ITelemetryValue obj)
        {
            // This uses Value's hash, so equal values of distinct instances hash alike.
            if (!ImplementsTelemetryValueGeneric(obj.GetType()))
            {
                return obj.GetHashCode();
            }
            dynamic value = obj;
            object inner = value.Value;
            return inner == null ? 0 : inner.GetHashCode();
        }
    }
}
