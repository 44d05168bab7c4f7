/*
 * Holds ISO 15765 settings that can be changed after construction. The constructor sets the
 * defaults, and the setters accept any value without checks.
 */
using System;
using Zenvabex.API.ISO15765overJ1939;

namespace Zenvabex.ISO15765overJ1939
{
    public class IsoTpConfiguration : IIsoTpConfiguration
    {
        public IsoTpConfiguration()
        {
            FcBlockSize = 0;
            IgnoreSTmin = false;
            Prio = 6;
            STmin = 20;
            InterFrameTimeout = TimeSpan.FromSeconds(1);
        }

        public byte FcBlockSize { get; set; }

        public bool IgnoreSTmin { get; set; }

        public byte Prio { get; set; }

        public byte STmin { get; set; }

        public TimeSpan InterFrameTimeout { get; set; }
    }
}
