using Zenvabex.API.ISO15765overJ1939;
using Zenvabex.API.J1939;

using System;

namespace Zenvabex.ISO15765overJ1939
{
    /// <summary>
    /// ISO-TP frame-type markers sit in the high nibble of the first byte. TP_MAX_LENGTH 4095 is
    /// the largest value a 12-bit length field holds. A full frame is 8 bytes, so a first frame
    /// carries 6 data bytes after the two header bytes and each later frame carries 7.
    /// </summary>
    public static class ProtocolDefinitions
    {
        /// <summary>
        /// N_PCI for a Consecutive Frame.
        /// </summary>
        public const byte TP_CONSECUTIVE_FRAME = 0b0010_0000;

        /// <summary>
        /// The N_PCI and the N_DL followed by data bytes.
        /// </summary>
        public const byte TP_CONSECUTIVE_FRAME_PAYLOAD = 7;

        /// <summary>
        /// N_PCI for a First Frame.
        /// </summary>
        public const byte TP_FIRST_FRAME = 0b0001_0000;

        /// <summary>
        /// The first line for a First Frame is two bytes N_PCI and N_DL followed by 4 data bytes which makes a total of 6 bytes.
        /// The 5 following lines per First Frame are 7 bytes payload for SN increment.
        /// </summary>
        public const byte TP_FIRST_FRAME_PAYLOAD = 6;

        /// <summary>
        /// N_PCI for a Flow Control Frame.
        /// </summary>
        public const byte TP_FLOW_CONTROL_FRAME = 0b0011_0000;

        /// <summary>
        /// Maximum length of message that can be transmitted.
        /// </summary>
        public const ushort TP_MAX_LENGTH = 4095;

        /// <summary>
        /// Indication for N_PCI: Single frame is transmitted with length mapped.
        /// </summary>
        public const byte TP_SINGLE_FRAME = 0;

        /// <summary>
        /// The single method can only send 8 bytes, where the first byte is N_PCI followed by max 7 bytes. So the max payload is 7 bytes.
        /// </summary>
        public const byte TP_SINGLE_FRAME_PAYLOAD = 7;
    }

    /// <summary>
    /// Flow-status values from a flow control frame, ordered 0, 1 and 2: continue, wait or
    /// overflow.
    /// </summary>
    public enum UDS_FC_FLOW_STATUS
    {
        CTS,
        WAIT,
        OVFLW
    }

    /// <summary>
    /// The physical and functional PGN values carry the different response timeouts given below.
    /// </summary>
    public enum UDS_PGN : int
    {
        /// <summary>
        /// Physically requests gets UdsPhyPgn which gives a P2 timeout of 50 msec.
        /// </summary>
        UDS_PHYSICAL_REQUEST = 0xDA00,

        /// <summary>
        /// Functional requests gets UdsFuncPgn which gives a P2 timeout of 5 sec.
        /// For more information read the reference.
        /// </summary>
        FUNCTIONAL_ADDRESSING = 0xDB00
    }
}
