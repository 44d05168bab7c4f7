using Selviria.IoM.AppFramework.Telemetry.Core.Description;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Values
{
    /// <summary>
    ///     Event arguments containing the descriptor and value of a signal that matched the filter condition.
    /// </summary>
    public sealed class SignalEventArgs : System.EventArgs
    {
        /// <summary>
        ///     Gets the descriptor of the signal.
        /// </summary>
        public IDescriptor Descriptor { get; }

        /// <summary>
        ///     Gets the value of the signal.
        /// </summary>
        public ITelemetryValue Value { get; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="SignalEventArgs"/> class.
        /// </summary>
        /// <param name="descriptor">The descriptor of the signal.</param>
        /// <param name="value">The value of the signal.</param>
        public SignalEventArgs(IDescriptor descriptor, ITelemetryValue value)
        {
            // Both are stored as given; neither is checked for null.
            Descriptor = descriptor;
            Value      = value;
        }
    }
}
