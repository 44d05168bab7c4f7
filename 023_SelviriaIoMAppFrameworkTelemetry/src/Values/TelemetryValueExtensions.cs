using System.Linq;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Values
{
    /// <summary>
    ///     Extension methods for working with instances of <see cref="ITelemetryValue"/>.
    /// </summary>
    public static class TelemetryValueExtensions
    {
        /// <summary>
        ///     Retrieves an <see cref="ISignalValue{T}"/> of the given type from this telemetry value.
        /// </summary>
        public static ISignalValue<T> OfType<T>(this ITelemetryValue value) where T : struct
        {
            // A direct cast: a value of a different T throws InvalidCastException rather than
            // returning null.
            return (ISignalValue<T>) value;
        }
    }
}
