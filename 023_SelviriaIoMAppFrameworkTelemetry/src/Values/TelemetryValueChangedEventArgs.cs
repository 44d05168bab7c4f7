using System;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Values
{
    /// <summary>
    ///     Event arguments containing information about a change in telemetry value for an <see cref="IDescriptor"/>.
    /// </summary>
    public sealed class TelemetryValueChangedEventArgs : EventArgs
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="TelemetryValueChangedEventArgs"/> class.
        /// </summary>
        public TelemetryValueChangedEventArgs(IDescriptor descriptor, ITelemetryValue oldValue, ITelemetryValue newValue)
        {
            // Old and new values are stored as given, with no check that they differ.
            Descriptor = descriptor;
            OldValue   = oldValue;
            NewValue   = newValue;
        }

        /// <summary>
        ///     Gets the telemetry descriptor for which the value was changed.
        /// </summary>
        public IDescriptor Descriptor { get; }

        /// <summary>
        ///     Gets the old telemetry value for this descriptor.
        /// </summary>
        public ITelemetryValue OldValue { get; }

        /// <summary>
        ///     Gets the new telemetry value for this descriptor.
        /// </summary>
        public ITelemetryValue NewValue { get; }

        /// <inheritdoc />
        public override string ToString()
        {
            // Relies on ToString of the descriptor and values; a null shows as empty text.
            return string.Format("{0} changed from {1} to {2}", Descriptor, OldValue, NewValue);
        }
    }
}
