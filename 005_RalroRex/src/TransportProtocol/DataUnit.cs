/*
 * Immutable pairing of a payload byte array with its PGN. It can be built from raw data or from a
 * J1939 message, and null data is rejected.
 */
using DalroDex;
using System;

namespace RalroRex.TransportProtocol
{
    public struct DataUnit
    {
        public byte[] Data { get; }
        public UInt16 Pgn { get; }
        public ushort Length
        {
            get
            {
                return (ushort)Data.Length;
            }
        }

        public DataUnit(byte[] data, UInt16 pgn)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data), "Missing data payload when creating DataUnit");
            }
            Data = data;
            Pgn = pgn;
        }

        /// <summary>
        /// Delegates to the main constructor, so a message with null Data also throws
        /// ArgumentNullException.
        /// </summary>
        public DataUnit(J1939Message message) : this(message.Data, message.Pgn)
        { }
    }
}
