/*
 * Mutable value type for one traced frame: the payload bytes, a 32-bit identifier, a time span and
 * a separate tick count. Copies of the struct share one Data array.
 */
using System;

namespace Zenvabex.DiagnosticAndTest
{
    public struct TraceData
    {
        public byte[] Data
        {
            get;
            set;
        }

        public UInt32 ID
        {
            get;
            set;
        }

        public TimeSpan Time
        {
            get;
            set;
        }

        public Int64 SystemTicks
        {
            get;
            set;
        }
    }
}
