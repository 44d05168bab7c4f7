/*
 * Builds and parses the request-to-send frame: the total length in data bytes 1–2 (low byte
 * first), the packet count in byte 3 and NumberOfPacketsBeforeClearToSend in byte 4. The length
 * setter derives the packet count. Read sets the length before the received count, so the frame's
 * own count wins.
 */
using Zenvabex.API.J1939;

namespace RalroRex.TransportProtocol.Messages
{
    public class RequestToSendMessage : ConnectionManagementMessage
    {      
        private ushort totalMessageLength;

        public RequestToSendMessage() : base() { }

        public RequestToSendMessage(byte sourceAddress, byte destinationAddress, ushort messagePgn, ushort totalMessageLength, byte numberOfPacketsBeforeClearToSend) : base(sourceAddress, destinationAddress, messagePgn)
        {
            TotalMessageLength = totalMessageLength;
            NumberOfPacketsBeforeClearToSend = numberOfPacketsBeforeClearToSend;
        }
        
        /// <summary>
        /// Starts at 0xFF for both constructors; the full constructor then overwrites it.
        /// </summary>
        public byte NumberOfPacketsBeforeClearToSend
        {
            get;
            set;
        } = 0xFF;

        public ushort TotalMessageLength
        {
            get => totalMessageLength;
            set
            {
                totalMessageLength = value;
                // Example: 1785 bytes give ceil(1785 / 7) = 255 packets, the most a byte can hold.
                TotalNumberOfPackets = TotalNumberOfPacketsFromMessageLength(value);
            }
        }

        public byte TotalNumberOfPackets
        {
            get;
            set;
        }

        public override ConnectionManagement.ControlByte ControlByte => ConnectionManagement.ControlByte.REQUEST_TO_SEND;

        public override J1939Message ToJ1939Message()
        {
            return ToJ1939Message((byte)(TotalMessageLength & 0xFF), (byte)((TotalMessageLength >> 8) & 0xFF), TotalNumberOfPackets, NumberOfPacketsBeforeClearToSend);
        }

        protected override void Read(byte byte1, byte byte2, byte byte3, byte byte4)
        {
            // Bytes 1 and 2 combine little-endian: 0x10 and 0x02 give 0x0210 = 528.
            TotalMessageLength = (ushort)(byte1 | (byte2 << 8));
            TotalNumberOfPackets = byte3;
            NumberOfPacketsBeforeClearToSend = byte4;            
        }
    }
}
