using System.Collections.Generic;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Values
{
    /// <summary>
    ///     A standard implementation of <see cref="IValueLookup"/> that has a snapshot of telemetry values.
    /// </summary>
    internal class ValueLookup : IValueLookup
    {
        /// <summary>
        /// Held by reference, so later changes to the caller's dictionary show through this lookup.
        /// </summary>
        private readonly Dictionary<IDescriptor, ITelemetryValue> values;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ValueLookup"/> class.
        /// </summary>
        /// <param name="values">A mapping between all known telemetry descriptors and their cached telemetry values.</param>
        public ValueLookup(Dictionary<IDescriptor, ITelemetryValue> values)
        {
            this.values = values;
        }

        /// <inheritdoc />
        public ISignalValue<T> Get<T>(IDescriptor<T> descriptor) where T : struct
        {
            ITelemetryValue value;
            if (!values.TryGetValue(descriptor, out value))
            {
                // An unknown descriptor gives null; a known one with a mismatched T throws from
                // the cast instead.
                return null;
            }
            return value.OfType<T>();
        }

        /// <inheritdoc />
        public bool Has(IDescriptor descriptor)
        {
            return values.ContainsKey(descriptor);
        }
    }
}
