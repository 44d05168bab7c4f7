/*
 * Reads and writes a connection-abort frame, whose only field after the control byte is the reason
 * code in byte 1; bytes 2 to 4 are sent as 0xff.
 */
using static RalroRex.TransportProtocol.ConnectionManagement;

namespace RalroRex.TransportProtocol.Messages
{
	public class ConnectionAbortMessage : ConnectionManagementMessage
	{
		public override ControlByte ControlByte => ControlByte.CONNECTION_ABORT;
		public ConnectionAbortReason AbortReason { get; set; }

		public ConnectionAbortMessage()
		{
		}

		public ConnectionAbortMessage(byte sourceAddress, byte destinationAddress, ushort messagePgn,
			ConnectionAbortReason abortReason) : base(sourceAddress, destinationAddress, messagePgn)
		{
			AbortReason = abortReason;
		}

		public override J1939Message ToJ1939Message()
		{
			return ToJ1939Message((byte)AbortReason, 0xff, 0xff, 0xff);
		}

		protected override void Read(byte byte1, byte byte2, byte byte3, byte byte4)
		{
			// The cast is unchecked, so an unlisted code becomes an unnamed enum value.
			AbortReason = (ConnectionAbortReason)byte1;
		}
	}
}
