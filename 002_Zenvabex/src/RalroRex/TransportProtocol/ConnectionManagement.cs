/*
 * Defines the transport-protocol connection-management constants. These are the abort reasons
 * carried in a connection abort and the control byte that tells each connection-management message
 * apart. It also holds the PGN and priority under which those messages travel, while the data
 * packets of the same session use DataTransfer.
 */
using Zenvabex.API.J1939;
using System.ComponentModel;

namespace RalroRex.TransportProtocol
{
    public static class ConnectionManagement
    {
        /// <summary>
        /// Each reason must fit one byte. Codes 1 to 9 run without gaps, and OTHER jumps to 250 as
        /// the catch-all for any reason not listed.
        /// </summary>
        public enum ConnectionAbortReason : byte
        {
            [Description("Already in one or more connection-managed sessions and cannot support another")]
            TOO_MANY_CONNECTIONS = (byte)1,
            [Description("System resources were needed for another task so this connection managed session was terminated")]
            INSUFFICIENT_RESOURCES = (byte)2,
            [Description("A timeout occurred and this is the connection abort to close the session")]
            TIMEOUT = (byte)3,
            [Description("CTS messages received when data transfer is in progress")]
            UNEXPECTED_CTS = (byte)4,
            [Description("Maximum retransmit request limit reached")]
            RETRANSMIT_REQUEST_LIMIT_REACHED = (byte)5,
            [Description("Unexpected data transfer packet")]
            UNEXPECTED_DATA_TRANSFER_PACKET = (byte)6,
            [Description("Bad sequence number (and software is not able to recover)")]
            BAD_SEQUENCE_NUMBER = (byte)7,
            [Description("Duplicate sequence number (and software is not able to recover)")]
            DUPLICATE_SEQUENCE_NUMBER = (byte)8,
            /// <summary>
            /// The 1785-byte ceiling equals MAX_DATA_LENGTH_LARGE_MESSAGE: at most 255 packets
            /// times 7 data bytes per packet gives 255 × 7 = 1785.
            /// </summary>
            [Description("“Total message size” is greater than 1 785 byte")]
            MESSAGE_TOO_LARGE = (byte)9,
            [Description("If a Connection Abort reason is identified that is not listed in the table use code 250")]
            OTHER = (byte)250,
        }

        /// <summary>
        /// See reference table 3 for more details.
        /// </summary>
        public enum ControlByte : byte
        {
            /// <summary>
            /// The control byte values are compared as raw bytes, so they must stay byte-sized and
            /// distinct. A request to send is 16 and its answer, clear to send, is 17.
            /// </summary>
            REQUEST_TO_SEND = 16,
            CLEAR_TO_SEND = 17,
            END_OF_MESSAGE_ACKNOWLEDGE = 19,
            BROADCAST_ANNOUNCE_MESSAGE = 32,
            /// <summary>
            /// 255 marks a connection abort, whose reason is then taken from ConnectionAbortReason.
            /// </summary>
            CONNECTION_ABORT = 255
        }

        /// <summary>
        /// 60416 is 0xEC00. Data packets of the same session use DataTransfer.PGN 60160, which is
        /// 0xEB00, at the same priority 7.
        /// </summary>
        public const ushort PGN = 60416;
        public const byte PRIORITY = 7;
    }
}
