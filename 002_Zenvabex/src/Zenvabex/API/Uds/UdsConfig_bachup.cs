/*
 * Holds settings for a UDS session over ISO 15765 on J1939. The parameterless constructor fills in
 * defaults, and the copy constructor copies all thirteen properties one by one.
 */
using System;
using Zenvabex.ISO15765overJ1939;

namespace Zenvabex.API.Uds
{
    public class UdsConfig_bachup
    {
        /// <summary>
        /// The property initializer runs before each constructor body. The default constructor then
        /// sets the same value again, and the copy constructor replaces it.
        /// </summary>
        public UDS_PGN Pgn { get; set; } = UDS_PGN.UDS_PHY_PGN;

        public UdsConfig_bachup()
        {
            // Defaults: address claim wait 5 s, source 0xF9, destination 0xFF, priority 6, P2 50
            // ms, extended P2 5000 ms, bus delay 500 ms, transport timeout 1000 ms, STmin 20,
            // block size 0.
            AddressClaimTimeout = TimeSpan.FromMilliseconds(5000);
            Dest                = 0xFF;
            FcBlockSize         = 0;
            IgnoreSTmin         = false;
            P2BusDelayMs        = 500;
            P2ExtTimeoutMs      = 5000;
            P2TimeoutMs         = 50;
            Pgn                 = UDS_PGN.UDS_PHY_PGN;
            Prio                = 6;
            // S3Timeout is a plain int with no unit in its name, defaulting to 5000.
            S3Timeout           = 5000;
            Src                 = 0xF9;
            STmin               = 20;
            TimeoutTpMs         = 1000;
        }

        /// <summary>
        /// A null argument throws NullReferenceException on the first read. Every property is a
        /// value type or TimeSpan, so the copy shares nothing with its source.
        /// </summary>
        public UdsConfig_bachup(UdsConfig_bachup udsConfig)
        {
            Src                 = udsConfig.Src;
            Dest                = udsConfig.Dest;
            Pgn                 = udsConfig.Pgn;
            Prio                = udsConfig.Prio;
            P2BusDelayMs        = udsConfig.P2BusDelayMs;
            P2TimeoutMs         = udsConfig.P2TimeoutMs;
            P2ExtTimeoutMs      = udsConfig.P2ExtTimeoutMs;
            TimeoutTpMs         = udsConfig.TimeoutTpMs;
            FcBlockSize         = udsConfig.FcBlockSize;
            STmin               = udsConfig.STmin;
            IgnoreSTmin         = udsConfig.IgnoreSTmin;
            AddressClaimTimeout = udsConfig.AddressClaimTimeout;
            S3Timeout           = udsConfig.S3Timeout;
        }

        public TimeSpan AddressClaimTimeout { get; set; }
        public byte Dest { get; set; }
        public byte FcBlockSize { get; set; }
        public bool IgnoreSTmin { get; set; }
        public int P2BusDelayMs { get; set; }
        public int P2ExtTimeoutMs { get; set; }
        public int P2TimeoutMs { get; set; }
        public byte Prio { get; set; }
        public int S3Timeout { get; set; }
        public byte Src { get; set; }
        public byte STmin { get; set; }
        public int TimeoutTpMs { get; set; }
    }
}
