using DalroDex;
using System;
using System.Collections.Generic;
namespace RalroRex.TransportProtocol.Messages
{
	/// <summary>
	/// Common layout of the eight-byte connection-management frame: the control byte, four bytes
	/// specific to the kind of message, then the carried PGN, low byte first.
	/// </summary>
	public abstract class ConnectionManagementMessage : ITypedMessage
	{
		public abstract ConnectionManagement.ControlByte ControlByte { get; }
		public byte SourceAddress { get; set; }
		public byte DestinationAddress { get; set; }
		public ushort MessagePgn { get; set; }

		protected ConnectionManagementMessage()
		{
		}

		protected ConnectionManagementMessage(byte sourceAddress, byte destinationAddress, ushort messagePgn)
		{
			SourceAddress = sourceAddress;
			DestinationAddress = destinationAddress;
			MessagePgn = messagePgn;
		}

		public void Read(IReadOnlyList<byte> data)
		{
			// Expects at least 8 bytes; shorter data fails on indexing.
			Read(data[1], data[2], data[3], data[4]);
			ReadMessagePgn(data);
		}

		protected void ReadMessagePgn(IReadOnlyList<byte> data)
		{
			// Byte 7 is the carried PGN's third byte; the destination address comes from the CAN id,
			// not from the data, so reading leaves it as set.
			MessagePgn = (UInt16)((data[5]) | (data[6] << 8));
		}

		protected J1939Message ToJ1939Message(byte byte1, byte byte2, byte byte3, byte byte4)
		{
			return new J1939Message {
				Pgn = ConnectionManagement.PGN,
				Prio = 7,
				Data = new byte[] { (byte)ControlByte, byte1, byte2, byte3, byte4, (byte)(MessagePgn & 0xff), (byte)((MessagePgn >> 8) & 0xff), 0x00 },
				Src = SourceAddress,
				Dest = DestinationAddress,
				Timestamp = DateTime.Now.Ticks,
				ProcessingPriority = default(MessageProcessingPriority)
			};
		}

		public abstract J1939Message ToJ1939Message();
		protected abstract void Read(byte byte1, byte byte2, byte byte3, byte byte4);

		protected byte TotalNumberOfPacketsFromMessageLength(UInt16 messageLength)
		{
			// Seven data bytes per packet, rounded up: 20 bytes need 3 packets.
			return (byte)Math.Ceiling((float)messageLength / 7);
		}

		public override string ToString()
		{
			return ToJ1939Message().ToString();
		}
	}
}
