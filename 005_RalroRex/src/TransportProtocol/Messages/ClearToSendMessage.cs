/*
 * Reads and writes a clear-to-send frame: byte 1 holds the number of packets the receiver takes
 * next, byte 2 the sequence number to resume from, and bytes 3 and 4 are sent as 0xff.
 */
namespace RalroRex.TransportProtocol.Messages
{
	public class ClearToSendMessage : ConnectionManagementMessage
	{
		public override ConnectionManagement.ControlByte ControlByte => ConnectionManagement.ControlByte.CLEAR_TO_SEND;
		public byte NumberOfPacketsToSend { get; set; }
		public byte NextPacketSequenceNumber { get; set; }

		public ClearToSendMessage()
		{
		}

		public ClearToSendMessage(byte sourceAddress, byte destinationAddress, ushort messagePgn,
			byte numberOfPacketsToSend, byte nextPacketSequenceNumber) : base(sourceAddress, destinationAddress, messagePgn)
		{
			NumberOfPacketsToSend = numberOfPacketsToSend;
			NextPacketSequenceNumber = nextPacketSequenceNumber;
		}

		public override J1939Message ToJ1939Message()
		{
			// message does not specify maximum packets to send.
			return ToJ1939Message(NumberOfPacketsToSend, NextPacketSequenceNumber, 0xff, 0xff);
		}

		protected override void Read(byte byte1, byte byte2, byte byte3, byte byte4)
		{
			// Bytes 3 and 4 are ignored when reading.
			NumberOfPacketsToSend = byte1;
			NextPacketSequenceNumber = byte2;
		}
	}
}
