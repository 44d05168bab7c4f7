/*
 * Holds a 64-bit name as eight bytes and exposes its bit fields as properties. Value converts
 * between the array and a ulong with BitConverter, so the machine's byte order applies; on a
 * little-endian machine, byte 0 holds Value bits 0–7. IdentityNumber and ManufacturerCode work
 * through Value and replace the array. The other fields read and rewrite bytes 4 to 7 in place,
 * and each setter rebuilds its byte from the current neighbouring fields so they survive. Equality
 * and hashing use Value.
 */
using Zenvabex.Exceptions;
using Zenvabex.Properties;
using System;
using System.Collections.Generic;
using System.Text;

namespace Zenvabex.Isobus
{
    public class ISO11783Name : IEquatable<ISO11783Name>
    {
        /// <summary>
        /// The array is kept, not copied, so later writes through the caller's array change this
        /// name. Any length other than 8 throws ZenvabexException, with the byte count as its
        /// format parameter.
        /// </summary>
        public ISO11783Name(byte[] name)
        {
            if (name.Length != 8)
            {
                throw new ZenvabexException(string.Format(Resource.ErrorByteArrayLengthNot8, name.Length), "ErrorByteArrayLengthNot8", new List<object> { name.Length });
            }
            NameBytes = name;
        }

        public ISO11783Name(ulong name)
        {
            Value = name;
        }

        public ISO11783Name(ISO11783Name name)
        {
            // Copies through Value, so the new instance gets its own array.
            Value = name.Value;
        }

        #region Properties 

        public byte AAC 
        { 
            get
            {
                // Bit 7 of byte 7: 0x80 gives 1 and 0x7F gives 0.
                return (byte)((NameBytes[7] >> 7) & (1 << 0));
            }
            set
            {
                if (value == 1 || value == 0)
                {
                    // Keeps bits 0–6: byte 7 = 0x25 with value 1 becomes 0xA5.
                    NameBytes[7] = (byte)((value << 7) | (NameBytes[7] & 0x7F));
                }
                else
                {
                    throw new ArgumentOutOfRangeException("The value for the property AAC must be 0 or 1.");
                }
            }
        }

        public byte[] Bytes
        {
            get
            {
                // Returns the internal array itself. The setter takes any array without a length
                // check. A Value-based setter later swaps in a new array, so a reference taken
                // here stops tracking the name.
                return NameBytes;
            }
            set
            {
                NameBytes = value;
            }
        }

        public byte DeviceClass 
        {
            get
            {
                // Bits 1–7 of byte 6: 0x4B gives 0x25.
                return (byte)((NameBytes[6] >> 1) & 0x7F);
            }
            set
            {
                if (value > 0x7F)
                {
                    throw new ArgumentOutOfRangeException("The value for the property DeviceClass has only 7 bit. (Possible values: 0-127)");
                }

                byte maskedValue = (byte)(value & 0x7F);

                // Reserved is read before the write, so bit 0 survives.
                NameBytes[6] = (byte)((maskedValue << 1) | Reserved);
            }
        }

        public byte DeviceClassInstance 
        {
            get
            {
                return (byte)(NameBytes[7] & 0x0F);
            }
            set
            {
                if (value > 0x0F)
                {
                    throw new ArgumentOutOfRangeException("The value for the property DeviceClassInstance has only 4 bit. (Possible values: 0-15)");
                }

                byte maskedValue = (byte)(value & 0x0F);

                // Rebuilds byte 7 from the current AAC and IndustryGroup: AAC 1, IndustryGroup 2
                // and value 5 give 0x80 | 0x20 | 0x05 = 0xA5.
                NameBytes[7] = (byte)((AAC << 7) | (IndustryGroup << 4) | maskedValue);
            }
        }

        public byte EcuInstance 
        {
            get
            {
                return (byte)(NameBytes[4] & 0x07);
            }
            set
            {
                if (value > 0x07)
                {
                    throw new ArgumentOutOfRangeException("The value for the property EcuInstance has only 3 bit. (Possible values: 0-7)");
                }

                byte maskedValue = (byte)(value & 0x07);

                // Keeps FunctionInstance in bits 3–7: FunctionInstance 3 and value 2 give 0x18 |
                // 0x02 = 0x1A.
                NameBytes[4] = (byte)((FunctionInstance << 3) | maskedValue);
            }
        }

        public byte Function
        {
            get
            {
                // The mask changes nothing; Function is the whole of byte 5.
                return (byte)(NameBytes[5] & 0xFF);
            }
            set
            {
                NameBytes[5] = value;
            }
        }

        public byte FunctionInstance 
        {
            get
            {
                return (byte)((NameBytes[4] >> 3) & 0x1F);
            }
            set 
            {
                if (value > 0x1F)
                {
                    throw new ArgumentOutOfRangeException("The value for the property FunctionInstance has only 5 bit. (Possible values: 0-31)");
                }

                byte maskedValue = (byte)(value & 0x1F);

                // Keeps EcuInstance in bits 0–2, mirroring the EcuInstance setter: value 3 with
                // EcuInstance 2 again gives 0x1A.
                NameBytes[4] = (byte)((maskedValue << 3) | EcuInstance);
            }
        }

        public uint IdentityNumber
        {
            get
            {
                // The low 21 bits of Value: 0x24600045 gives 0x45.
                return (uint)(Value & 0x1FFFFF);
            }
            set
            {
                if (value > 0x1FFFFF)
                {
                    throw new ArgumentOutOfRangeException("The value for the property IdentityNumber has only 21 bit. (Possible values: 0-2097151)");
                }

                // Keeps the upper 32 bits of Value and rebuilds the lower 32 bits from
                // ManufacturerCode and the new number. Code 0x123 and value 0x45 give 0x24600000 |
                // 0x45 = 0x24600045. Writing Value replaces the byte array.
                Value = (Value & 0xFFFFFFFF00000000) | (uint)((ManufacturerCode << 21)) | value;
            }
        }

        public byte IndustryGroup 
        {
            get
            {
                // Bits 4–6 of byte 7: 0xA5 gives 2.
                return (byte)((NameBytes[7] >> 4) & 0x07);
            }
            set
            {
                if (value > 0x07)
                {
                    throw new ArgumentOutOfRangeException("The value for the property EcuInstance has only 3 bit. (Possible values: 0-7)");
                }
                byte maskedValue = (byte)(value & 0x07);

                // Keeps AAC in bit 7 and DeviceClassInstance in bits 0–3.
                NameBytes[7] = (byte)((AAC << 7) | (maskedValue << 4) | DeviceClassInstance);
            }
        }

        public ushort ManufacturerCode
        {
            get
            {
                // Bits 21–31 of Value: 0x24600045 gives 0x123.
                return (ushort)((Value >> 21) & 0x7FF);
            }
            set
            {
                if (value > 0x7FF)
                {
                    throw new ArgumentOutOfRangeException("The value for the property FunctionInstance has only 11 bit. (Possible values: 0-2047)");
                }

                ushort maskedValue = (ushort)(value & 0x7FF);

                // The shift is done in int, and in an unchecked context the uint cast keeps the
                // bit pattern even at the top value: 0x7FF << 21 gives 0xFFE00000.
                Value = (Value & 0xFFFFFFFF00000000) | (uint)(maskedValue << 21) | IdentityNumber;
            }
        }
        
        public byte Reserved
        {
            get
            {
                // Bit 0 of byte 6.
                return (byte)(NameBytes[6] & 0x1);
            }
            set
            {
                if (value > 0x1)
                {
                    throw new ArgumentOutOfRangeException("The value for the property Reserved has only 1 bit. (Possible values: 0-1)");
                }

                byte maskedValue = (byte)(value & 0x1);

                // Keeps DeviceClass in bits 1–7.
                NameBytes[6] = (byte)((DeviceClass << 1) | maskedValue);
            }
        }

        public ulong Value
        {
            get
            {
                // BitConverter uses the machine's byte order and needs at least 8 bytes from index
                // 0, so a shorter array set through Bytes throws here.
                return BitConverter.ToUInt64(NameBytes, 0);
            }
            set
            {
                NameBytes = BitConverter.GetBytes(value);
            }
        }

        #endregion

        #region Helper

        /// <summary>
        /// Subclasses can change the bytes in place but cannot replace the array.
        /// </summary>
        protected byte[] NameBytes { get; private set; }
    
        #endregion

        public bool Equals(ISO11783Name other)
        {
            // A null other throws NullReferenceException when its Value is read.
            return Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            return obj is ISO11783Name other && Equals(other);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public string ToFormattedString()
        {
            string result = string.Empty;
            // Every field prints in hex: two digits each, except four for ManufacturerCode and
            // eight for IdentityNumber.
            result = $"| AAC | IG | DCI | DC | R | F | FI | ECUI |  MC  |    ID    |\n| {AAC.ToString("X2")}  | {IndustryGroup.ToString("X2")} | " +
                $"{DeviceClassInstance.ToString("X2")}  | {DeviceClass.ToString("X2")} | {Reserved.ToString("X2")}| {Function.ToString("X2")}| {FunctionInstance.ToString("X2")} | " +
                $"{EcuInstance.ToString("X2")}   | {ManufacturerCode.ToString("X4")} | {IdentityNumber.ToString("X8")} |\n";

            return result;
        }

        public override string ToString()
        {
            // Value as sixteen hex digits; for example, 1 prints as 0000000000000001.
            return $"{Value.ToString("X16")}";
        }
    }
}
