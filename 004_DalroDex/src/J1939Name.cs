/*
 * Exposes J1939 name fields as bit ranges of the shared nameBytes array inherited from the ISO
 * 11783 base, and bases equality and hashing only on the base's Value. Setters change the bytes in
 * place, so two objects are equal exactly when their full Value matches.
 */
using System;

namespace DalroDex
{
    public class J1939Name : ISO11783Name, IEquatable<J1939Name>
    {
        public J1939Name(ulong name) : base(name)
        {

        }
        public J1939Name(byte[] name) : base(name)
        {

        }
        public J1939Name(J1939Name name):base(name)
        {

        }
        public byte VehicleSystemInstance
        {
            set
            {
                // Keeps the low four bits, then rebuilds all of byte 7 from AAC in bit 7,
                // IndustryGroup shifted to bit 4 and the instance in bits 0-3; value 0x1B is
                // stored as 0x0B.
                byte Value = (byte)(value & 0x0F);
                nameBytes[7] = (byte)((AAC << 7) | (IndustryGroup << 4) | Value);
            }
            get
            {
                return (byte)(nameBytes[7] & 0x0F);
            }
        }
        /// <summary>
        /// arbitrary address message mangement capablitiy is bit 7 of byte index 7 
        /// </summary>
        public bool ArbitraryAddressCapable
        {
            set
            {
                if (value)
                    nameBytes[7] = (byte)(nameBytes[7] | 0x80);
                else
                    nameBytes[7] = (byte)(nameBytes[7] & 0x7F);
            }
            get
            {
                return ((nameBytes[7] & 0x80) != 0);
            }
        }
        /// <summary>
        /// Get or sets J1939 vehicle system number
        /// </summary>
        public byte VehicleSystem
        {
            set
            {
                // The seven bits sit above the bit read as Reserved: value 0x85 masks to 0x05,
                // byte 6 becomes 0x0A ORed with Reserved, and the getter shifts it back to 5.
                byte v = (byte)(value & 0x7F);
                nameBytes[6] = (byte)((v << 1) | Reserved);
            }
            get
            {
                return (byte)((nameBytes[6] >> 1) & 0x7F);
            }
        }

        public override bool Equals(object obj)
        {
            J1939Name obj2 = obj as J1939Name;
            if (obj2 != null)
                return Equals(obj2);
            return false;
        }
        public bool Equals(J1939Name other)
        {
            return Value == other.Value;
        }
        public static bool operator ==(J1939Name a, J1939Name b)
        {
            // Object.Equals deals with either side being null before it calls the override.
            return (Object.Equals(a, b));
        }
        public static bool operator !=(J1939Name a, J1939Name b)
        {
            return (!Object.Equals(a, b));
        }
        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
    }
}
