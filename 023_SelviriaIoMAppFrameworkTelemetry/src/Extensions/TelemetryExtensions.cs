using System;
using System.Globalization;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;
using Selviria.IoM.AppFramework.Telemetry.Core.Parsing;
using Selviria.IoM.AppFramework.Telemetry.Core.Values;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Extensions
{
    public static class TelemetryExtensions
    {
        /// <summary>
        /// Describes the signal the instruction parses, given in the unit.
        /// </summary>
        public static IDescriptor<T> ToDescriptor<T>(this IParseInstruction<T> parseInstruction, SignalUnit unit) where T : struct
        {
            return new Descriptor<T>(parseInstruction, unit);
        }

        /// <summary>
        /// Converts the value, whatever its own type, to T; a fractional value is rounded to the
        /// nearest whole number when T is integral.
        /// </summary>
        public static T GetValueAs<T>(this ITelemetryValue value) where T : struct
        {
            // Value's type is known only at run time, as in SameTelemetryValueEqualityComparer.
            object inner = ((dynamic)value).Value;
            return (T)Convert.ChangeType(inner, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
