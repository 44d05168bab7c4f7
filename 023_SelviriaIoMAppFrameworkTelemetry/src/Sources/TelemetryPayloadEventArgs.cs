using System;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Sources
{
    /// <summary>
    ///     Event data for events in which vehicle messages are received from the payload source.
    /// </summary>
    public sealed class TelemetryPayloadEventArgs : EventArgs
    {
        /// <summary>
        ///     The unique message identifier.
        /// </summary>
        public uint MessageId { get; }

        /// <summary>
        ///     The raw message data.
        /// </summary>
        public byte[] MessageData { get; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="TelemetryPayloadEventArgs"/> class.
        /// </summary>
        /// <param name="messageId">The unique CAN message identifier.</param>
        /// <param name="messageData">The raw CAN message data.</param>
        public TelemetryPayloadEventArgs(uint messageId, byte[] messageData)
        {
            // The data array is kept by reference, not copied; handlers share the same bytes.
            MessageId   = messageId;
            MessageData = messageData;
        }
    }
}
