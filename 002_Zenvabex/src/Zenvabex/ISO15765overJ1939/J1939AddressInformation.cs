/*
 * Value key made of a source address, a destination address and a PGN. It is built from raw
 * values, from another instance or from a J1939Message, and is read-only afterwards. Every
 * equality path (the operators, both Equals overloads and the IEqualityComparer methods) comes
 * down to comparing the three fields, so instances can serve as dictionary keys or as their own
 * comparer.
 */
using Zenvabex.API.J1939;
using System;
using System.Collections.Generic;

namespace Zenvabex.ISO15765overJ1939
{
    public class J1939AddressInformation : IEqualityComparer<J1939AddressInformation>, IEquatable<J1939AddressInformation>
    {
        public J1939AddressInformation(J1939AddressInformation j1939AddressInformation)
        {
            Src = j1939AddressInformation.Src;
            Dest = j1939AddressInformation.Dest;
            Pgn = j1939AddressInformation.Pgn;
        }

        public J1939AddressInformation(byte src, byte dest, ushort pgn)
        {
            Src = src;
            Dest = dest;
            Pgn = pgn;
        }

        public J1939AddressInformation(J1939Message message)
        {
            Src = message.Src;
            Dest = message.Dest;
            Pgn = message.Pgn;
        }

        public byte Dest { get; private set; }

        public ushort Pgn { get; private set; }

        public byte Src { get; private set; }

        public static bool operator !=(J1939AddressInformation a, J1939AddressInformation b)
        {
            // A null on one side only means unequal, and two nulls mean equal. Both operators
            // check this before reading any field.
            if (a is null && (!(b is null)) || ((!(a is null)) && b is null))
            {
                return true;
            }

            if (a is null && b is null)
            {
                return false;
            }

            return a.Src != b.Src || a.Dest != b.Dest || a.Pgn != b.Pgn;
        }

        public static bool operator ==(J1939AddressInformation a, J1939AddressInformation b)
        {
            if (a is null && (!(b is null)) || ((!(a is null)) && b is null))
            {
                return false;
            }

            if (a is null && b is null)
            {
                return true;
            }

            return a.Src == b.Src && a.Dest == b.Dest && a.Pgn == b.Pgn;
        }

        public bool Equals(J1939AddressInformation other)
        {
            return this == other;
        }

        public bool Equals(J1939AddressInformation x, J1939AddressInformation y)
        {
            return x == y;
        }

        public override bool Equals(object obj)
        {
            if (obj is J1939AddressInformation o)
            {
                return Equals(o);
            }

            return false;
        }

        public int GetHashCode(J1939AddressInformation obj)
        {
            // Delegates to the instance hash, so a null obj throws NullReferenceException.
            return obj.GetHashCode();
        }

        public override int GetHashCode()
        {
            // Plain XOR lets swapped addresses collide: Src 1, Dest 2 and Src 2, Dest 1 with the
            // same PGN both give 3 ^ Pgn. Such collisions are allowed because Equals still tells
            // the two apart.
            return Dest.GetHashCode() ^ Src.GetHashCode() ^ Pgn.GetHashCode();
        }
    }
}
