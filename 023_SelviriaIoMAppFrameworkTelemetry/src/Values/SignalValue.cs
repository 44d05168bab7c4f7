using System;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Values
{
    /// <summary>
    /// Value for a telemetry descriptor.
    /// </summary>
    /// <typeparam name="T">The value type.</typeparam>
    public sealed class SignalValue<T> : ISignalValue<T> where T : struct
    {
        /// <summary>
        /// Creates a new telemetry value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="receivedAt">The time of reception.</param>
        public SignalValue(in T value, in DateTimeOffset receivedAt)
        {
            // The value is passed by readonly reference but copied into the property, so later
            // changes to the caller's variable do not reach this instance.
            Value = value;
            ReceivedAt = receivedAt;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        public T Value { get; }
        
        /// <summary>
        /// Gets the time at which the value was received.
        /// </summary>
        public DateTimeOffset ReceivedAt { get; }

        /// <inheritdoc />
        public override string ToString() => Value.ToString();
    }
}
