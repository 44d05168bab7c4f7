namespace DalroDex
{
    /// <summary>
    /// Joins and splits 29-bit J1939 CAN identifiers: priority in bits 26..28, PDU format in bits
    /// 16..23, PDU specific in bits 8..15 and the source address in bits 0..7.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// PDU formats below 240 (PDU1) carry the destination address in the PDU specific byte;
        /// from 240 on (PDU2) the low byte of the PGN goes there and the message is global.
        /// </summary>
        private const byte PDU2_FORMAT = 240;

        private const byte GLOBAL_AD = 0xFF;

        /// <summary>
        /// The PGN holds the PDU format in its high byte, e.g. 0xEC00 for TP.CM.
        /// </summary>
        public static uint Gen29BitCanId(byte prio, ushort pgn, byte dest, byte src)
        {
            byte pduFormat = (byte)(pgn >> 8);
            byte pduSpecific = pduFormat < PDU2_FORMAT ? dest : (byte)(pgn & 0xFF);
            return ((uint)(prio & 0x07) << 26) | ((uint)pduFormat << 16) | ((uint)pduSpecific << 8) | src;
        }

        /// <summary>
        /// Takes the PDU format byte alone, e.g. 0xEA for a request.
        /// </summary>
        public static uint Gen29BitCanId(byte prio, byte pduFormat, byte dest, byte src)
        {
            return Gen29BitCanId(prio, (ushort)(pduFormat << 8), dest, src);
        }

        public static void Split29BitCanId(uint id, out byte prio, out ushort pgn, out byte dest, out byte src)
        {
            prio = (byte)((id >> 26) & 0x07);
            byte pduFormat = (byte)(id >> 16);
            byte pduSpecific = (byte)(id >> 8);
            src = (byte)id;
            if (pduFormat < PDU2_FORMAT)
            {
                pgn = (ushort)(pduFormat << 8);
                dest = pduSpecific;
            }
            else
            {
                pgn = (ushort)((pduFormat << 8) | pduSpecific);
                dest = GLOBAL_AD;
            }
        }
    }
}
