namespace RalroRex.TransportProtocol
{
    /// <summary>
    /// Limits from the transport protocol: 8 bytes fit in one frame, each packet carries 7 data
    /// bytes after its sequence number, and 255 packets of 7 bytes give 1785 bytes.
    /// </summary>
    public static class ProtocolDefinitions
    {
        /// <summary>
        /// Unlimited until a next CTS message. We read this as 255 units of 1 packet per each send action.
        /// </summary>
        public const byte UNLIMITED_PACKETS_SEND_BEFORE_CTS = 0xFF;

        /// <summary>
        /// See reference table 4 for more explanation.
        /// </summary>
        public const byte FIRST_PACKET_SEQUENCE_NUMBER = 1;

        /// <summary>
        /// Remaining bytes at end (when less than the 'max_data_length' bytes remains) are set to 0xFF.
        /// See reference table 4 for more explanation.
        /// </summary>
        public const byte DATATRANSFER_PACKET_FILL = 0xFF;

        /// <summary>
        /// See reference table 6 for more explanation.
        /// </summary>
        public const int MAX_DATA_LENGTH_SINGLE_MESSAGE = 8;

        /// <summary>
        /// See reference table 6 for more explanation.
        /// </summary>
        public const int MAX_DATA_LENGTH_PACKETIZED_MESSAGE = 7;

        /// <summary>
        /// See reference table 6 for more explanation.
        /// </summary>
        public const byte MAX_LARGE_MESSAGE_PACKETS = 255;

        /// <summary>
        /// See reference table 6 for more explanation.
        /// </summary>
        public const int MAX_DATA_LENGTH_LARGE_MESSAGE = 1785;
    }
}
