using System;

namespace DalroDex
{
    /// <summary>
    /// An 8-byte ISO 11783 / J1939 NAME. Fields are bit ranges within the little-endian 64-bit
    /// Value; J1939Name adds the vehicle system fields of bytes 6 and 7.
    /// </summary>
    public class ISO11783Name
    {
        protected byte[] nameBytes;

        public ISO11783Name(ulong name)
        {
            Value = name;
        }

        /// <summary>
        /// The array is kept as given, not copied.
        /// </summary>
        public ISO11783Name(byte[] name)
        {
            if (name == null || name.Length != 8)
            {
                throw new ArgumentException("A NAME has exactly 8 bytes.", "name");
            }
            nameBytes = name;
        }

        public ISO11783Name(ISO11783Name name)
        {
            Value = name.Value;
        }

        /// <summary>
        /// Arbitrary address capable: bit 7 of byte 7.
        /// </summary>
        public byte AAC
        {
            get
            {
                return (byte)((nameBytes[7] >> 7) & 0x01);
            }
        }

        /// <summary>
        /// Bits 4..6 of byte 7.
        /// </summary>
        public byte IndustryGroup
        {
            get
            {
                return (byte)((nameBytes[7] >> 4) & 0x07);
            }
        }

        /// <summary>
        /// Bit 0 of byte 6.
        /// </summary>
        public byte Reserved
        {
            get
            {
                return (byte)(nameBytes[6] & 0x01);
            }
        }

        /// <summary>
        /// The internal array itself, so writes change this name.
        /// </summary>
        public byte[] Bytes
        {
            get
            {
                return nameBytes;
            }
        }

        public ulong Value
        {
            get
            {
                return BitConverter.ToUInt64(nameBytes, 0);
            }
            set
            {
                nameBytes = BitConverter.GetBytes(value);
            }
        }

        public string ToFormattedString()
        {
            ulong value = Value;
            return $"| AAC | IG | VSI | VS | R | F | FI | ECUI |  MC  |    ID    |\n| {AAC:X2}  | {IndustryGroup:X2} | " +
                $"{nameBytes[7] & 0x0F:X2}  | {(nameBytes[6] >> 1) & 0x7F:X2} | {Reserved:X2}| {nameBytes[5]:X2}| {nameBytes[4] >> 3:X2} | " +
                $"{nameBytes[4] & 0x07:X2}   | {(value >> 21) & 0x7FF:X4} | {value & 0x1FFFFF:X8} |\n";
        }

        public override string ToString()
        {
            return Value.ToString("X16");
        }
    }
}
