/*
 * Pairs a byte position with a set of byte values; the set starts empty and is filled through the
 * set itself.
 */
using System.Collections.Generic;

namespace RalroRex
{
    internal class MuxFilter
    {
        public MuxFilter()
        {
            Value = new HashSet<byte>();
        }
        public byte Position { get; set; }

        public HashSet<byte> Value { get; private set; }
    }
}
