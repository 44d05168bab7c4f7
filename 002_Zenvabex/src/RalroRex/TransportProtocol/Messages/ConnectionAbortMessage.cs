/*
 * Builds and parses the connection abort frame, whose only field is the abort reason in data byte
 * 1. Bytes 2–4 are sent as 0xFF, and the base class adds the control byte, the carried PGN and the
 * addresses.
 */
using Zenvabex.API.J1939;

namespace RalroRex.TransportProtocol.Messages
{
    public class ConnectionAbortMessage : ConnectionManagementMessage
    {
        public ConnectionAbortMessage() : base() { }

        public ConnectionAbortMessage(byte sourceAddress, byte destinationAddress, ushort messagePgn, ConnectionManagement.ConnectionAbortReason abortReason) : base(sourceAddress, destinationAddress, messagePgn)
        {
            AbortReason = abortReason;
        }

        public ConnectionManagement.ConnectionAbortReason AbortReason { get; set; }

        public override ConnectionManagement.ControlByte ControlByte => ConnectionManagement.ControlByte.CONNECTION_ABORT;

        public override J1939Message ToJ1939Message()
        {
            return ToJ1939Message((byte)AbortReason, 0xFF, 0xFF, 0xFF);
        }

        protected override void Read(byte byte1, byte byte2, byte byte3, byte byte4)
        {
            // The cast accepts any byte, so a reason with no named member is kept as its raw
            // number.
            AbortReason = (ConnectionManagement.ConnectionAbortReason)byte1;
        }
    }
}
