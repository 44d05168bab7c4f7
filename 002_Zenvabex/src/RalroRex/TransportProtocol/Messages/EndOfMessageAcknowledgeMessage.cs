/*
 * Builds and parses the end-of-message acknowledgement frame: the total length in data bytes 1–2
 * (low byte first), the packet count in byte 3 and 0xFF in byte 4. Setting TotalMessageLength also
 * recomputes TotalNumberOfPackets through the base helper.
 */
using Zenvabex.API.J1939;

namespace RalroRex.TransportProtocol.Messages
{
    public class EndOfMessageAcknowledgeMessage : ConnectionManagementMessage
    {
        private ushort totalMessageLength;

        public EndOfMessageAcknowledgeMessage() : base() { }

        public EndOfMessageAcknowledgeMessage(byte sourceAddress, byte destinationAddress, ushort messagePgn, ushort totalMessageLength) : base(sourceAddress, destinationAddress, messagePgn)
        {
            TotalMessageLength = totalMessageLength;
        }

        public ushort TotalMessageLength
        {
            get => totalMessageLength;
            set
            {
                totalMessageLength = value;
                // Example: a length of 100 gives ceil(100 / 7) = 15 packets. A later direct set of
                // TotalNumberOfPackets holds until the length is set again.
                TotalNumberOfPackets = TotalNumberOfPacketsFromMessageLength(value);
            }
        }

        public byte TotalNumberOfPackets
        {
            get;
            set;
        }

        public override ConnectionManagement.ControlByte ControlByte => ConnectionManagement.ControlByte.END_OF_MESSAGE_ACKNOWLEDGE;

        public override J1939Message ToJ1939Message()
        {
            return ToJ1939Message((byte)(TotalMessageLength & 0xFF), (byte)((TotalMessageLength >> 8) & 0xFF), TotalNumberOfPackets, 0xFF);
        }

        protected override void Read(byte byte1, byte byte2, byte byte3, byte byte4)
        {
            TotalMessageLength = (ushort)(byte1 | (byte2 << 8));
            // This runs after the length setter, so the count received in byte 3 replaces the
            // computed one.
            TotalNumberOfPackets = byte3;
        }
    }
}
