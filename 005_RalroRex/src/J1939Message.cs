/*
 * Holds one J1939 message as a value type, keeping the raw 29-bit CAN identifier and its priority,
 * PGN, destination and source parts in step. Setting Identifier splits the raw ID into the four
 * part fields, and setting any part rebuilds the identifier from all four through
 * Utils.Gen29BitCanId. Equality and hashing use the identifier and the payload bytes, so two
 * instances with the same header and the same data contents compare equal.
 */
using ValreZo;
using DalroDex;
using System;

namespace RalroRex
{
    /// <summary>
    ///     Container for J1939 Messages
    /// </summary>
    public struct J1939Message : IEquatable<J1939Message>
    {
        private byte dest;
        private uint identifier;
        private ushort pgn;
        private byte prio;
        private byte src;

        /// <summary>
        /// Stays null in a default-constructed struct; only the Data setter guards against null, so
        /// Equals and GetHashCode still handle a null payload.
        /// </summary>
        private byte[] data;
        public byte[] Data
        {
            get
            {
                return data;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value", "Data can not be NULL!");
                }

                // Empty arrays are accepted; only payloads longer than 1785 bytes are rejected.
                if (value.Length > 1785)
                {
                    throw new ArgumentOutOfRangeException("value", "The length of Data can not be greater then 8");
                }


                data = value;
            }
        }

        /// <summary>
        ///     Gets or sets destination address.
        /// </summary>
        public byte Dest
        {
            get
            {
                return this.dest;
            }

            set
            {
                // The identifier is rebuilt only when the value actually changes, always from the
                // current prio, pgn, dest and src fields, so parts split from an earlier
                // Identifier set are kept.
                if (this.dest != value)
                {
                    this.dest = value;
                    this.identifier = Utils.Gen29BitCanId(this.prio, this.pgn, this.dest, this.src);
                }
            }
        }

        /// <summary>
        ///     Gets or sets CAN Bus ID.
        /// </summary>
        public uint Identifier
        {
            get
            {
                return this.identifier;
            }

            set
            {
                this.identifier = value;
                // Received frames come in through this setter in the client's forwarding handler,
                // so Pgn, Src, Dest and Prio are read straight from the raw ID without parsing it
                // again.
                Utils.Split29BitCanId(this.identifier, out this.prio, out this.pgn, out this.dest, out this.src);
            }
        }

        /// <summary>
        ///     Gets or sets PGN value.
        /// </summary>
        public ushort Pgn
        {
            get
            {
                return this.pgn;
            }

            set
            {
                if (this.pgn != value)
                {
                    this.pgn = value;
                    this.identifier = Utils.Gen29BitCanId(this.prio, this.pgn, this.dest, this.src);
                }
            }
        }

        /// <summary>
        ///     Gets or sets Priority.
        /// </summary>
        public byte Prio
        {
            get
            {
                return this.prio;
            }

            set
            {
                if (this.prio != value)
                {
                    this.prio = value;
                    this.identifier = Utils.Gen29BitCanId(this.prio, this.pgn, this.dest, this.src);
                }
            }
        }

        /// <summary>
        ///     Gets or sets Source address.
        /// </summary>
        public byte Src
        {
            get
            {
                return this.src;
            }

            set
            {
                if (this.src != value)
                {
                    this.src = value;
                    this.identifier = Utils.Gen29BitCanId(this.prio, this.pgn, this.dest, this.src);
                }
            }
        }

        /// <summary>
        ///     Gets or sets Timestamp.
        /// </summary>
        public long Timestamp { get; set; }

        /// <summary>
        ///     Gets or sets MessageProcessingPriority.
        /// </summary>
        public MessageProcessingPriority ProcessingPriority { get; set; }

        /// <summary>
        ///     Creates a human readable formatted sting.
        /// </summary>
        /// <returns>Formatted message.</returns>
        public override string ToString()
        {
            // Example: prio 0x06, PGN 0xEE00, source 0x80 and destination 0xFF with data
            // {0x01,0x02} give "06EE00 80→FF: 01-02". Data must be set first, because
            // BitConverter.ToString rejects null.
            return string.Format(
                                 @"{0:X2}{1:X2} {2:X2}→{3:X2}: {4}",
                                 this.Prio,
                                 this.Pgn,
                                 this.Src,
                                 this.Dest,
                                 BitConverter.ToString(this.Data));
        }

        #region Equality

        public override bool Equals(object obj)
        {
            if( obj is J1939Message msg)
            {
                return Equals(msg);
            }
            return false;
        }

        public bool Equals(J1939Message other)
        {
            // Equal when identifiers match and either both payloads are null or both hold the same
            // bytes in the same order; one null and one non-null payload are unequal.
            return this.identifier == other.identifier &&
                ((this.data != null && other.data != null && J1939Message.ArrayEquals(this.data, other.data)) ||
                    (this.data == null && other.data == null));
        }

        public static bool operator ==(J1939Message first, J1939Message second)
        {
            return (first.Equals(second));
        }

        public static bool operator !=(J1939Message first, J1939Message second)
        {
            return !(first.Equals(second));
        }

        private static bool ArrayEquals(byte[] first, byte[] second)
        {
            // A length mismatch returns early, so the loop never reads past the shorter array.
            int equalsCount = first.Length;
            if (equalsCount != second.Length)
            {
                return false;
            }
            for (int i = 0; i < equalsCount; i++)
            {
                if (first[i] != second[i])
                {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            int hash = 1;
            // Prio is left out, but equal messages share an identifier and so also share PGN,
            // source and destination, which keeps the hash consistent with Equals.
            hash = hash ^ Pgn.GetHashCode() ^ Src.GetHashCode() ^ Dest.GetHashCode();
            if (Data != null)
            {
                // XOR ignores byte order and cancels repeated bytes, so {1,2} and {2,1} hash
                // alike, and {5,5} adds nothing to the hash.
                foreach (byte b in Data)
                {
                    hash ^= b.GetHashCode();
                }
            }
            return hash;
        }
        #endregion
    }
}
