using System;
using System.Buffers.Binary;

namespace Zenvabex.Util
{
    /// <summary>
    /// Bit, byte and identifier helpers. A PGN here holds PDU format and PDU specific; for PDU1
    /// (PDU format below 240) the PDU specific byte of the identifier is the destination address.
    /// </summary>
    public static class Utils
    {
        public static uint Gen29BitCanId(byte prio, ushort pgn, byte dest, byte src)
        {
            uint ps = (pgn >> 8) < 240 ? dest : (uint)(pgn & 0xFF);
            return ((uint)(prio & 0x07) << 26) | ((uint)(pgn & 0xFF00) << 8) | (ps << 8) | src;
        }

        public static void Split29BitCanId(uint id, out byte prio, out ushort pgn, out byte dest, out byte src)
        {
            prio = (byte)((id >> 26) & 0x07);
            pgn = (ushort)((id >> 8) & 0xFFFF);
            src = (byte)id;
            dest = 0xFF;
            if ((pgn >> 8) < 240)
            {
                dest = (byte)pgn;
                pgn &= 0xFF00;
            }
        }

        public static ushort SwapBytes(ushort value) => BinaryPrimitives.ReverseEndianness(value);

        public static ulong SwapBytes(ulong value) => BinaryPrimitives.ReverseEndianness(value);

        public static int SetBit(byte value, int bit) => value | (1 << bit);

        /// <summary>
        /// Two BCD bytes, high digits first: 2021 gives { 0x20, 0x21 }.
        /// </summary>
        public static byte[] IntToBcd(int value)
        {
            return new[] { (byte)(((value / 1000 % 10) << 4) | (value / 100 % 10)), (byte)(((value / 10 % 10) << 4) | (value % 10)) };
        }

        /// <summary>
        /// Year (within 2000), month and day as BCD bytes.
        /// </summary>
        public static DateTime BcdToDateTime(this byte[] bcd)
        {
            Func<byte, int> dec = b => (b >> 4) * 10 + (b & 0x0F);
            return new DateTime(2000 + dec(bcd[0]), dec(bcd[1]), dec(bcd[2]));
        }
    }
}
