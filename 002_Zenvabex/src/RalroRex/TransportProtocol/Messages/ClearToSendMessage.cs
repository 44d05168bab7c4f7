/*
 * Builds and parses the clear-to-send connection management frame. Data byte 1 carries
 * NumberOfPacketsToSend and byte 2 carries NextPacketSequenceNumber. The base class adds the
 * control byte, the carried PGN and the addresses, and its public Read hands the received bytes
 * 1–4 to the Read override here.
 */
using Zenvabex.API.J1939;

namespace RalroRex.TransportProtocol.Messages
{
    public class ClearToSendMessage : ConnectionManagementMessage
    {
        public ClearToSendMessage() : base() { }

        public ClearToSendMessage(byte sourceAddress, byte destinationAddress, ushort messagePgn, byte numberOfPacketsToSend, byte nextPacketSequenceNumber) : base(sourceAddress, destinationAddress, messagePgn)
        {
            NumberOfPacketsToSend = numberOfPacketsToSend;
            NextPacketSequenceNumber = nextPacketSequenceNumber;
        }

        public byte NextPacketSequenceNumber { get; set; }

        public byte NumberOfPacketsToSend { get; set; }

        public override ConnectionManagement.ControlByte ControlByte => ConnectionManagement.ControlByte.CLEAR_TO_SEND;

        public override J1939Message ToJ1939Message()
        {
            // Bytes 3 and 4 are always sent as 0xFF, and Read ignores them.
            return ToJ1939Message(NumberOfPacketsToSend, NextPacketSequenceNumber, 0xFF, 0xFF);
        }

        protected override void Read(byte byte1, byte byte2, byte byte3, byte byte4)
        {
            NumberOfPacketsToSend = byte1;
            NextPacketSequenceNumber = byte2;
        }
    }
}
