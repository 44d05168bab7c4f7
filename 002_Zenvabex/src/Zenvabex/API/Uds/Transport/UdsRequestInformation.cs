/*
 * Holds the flat data for sending one request: addresses, priority, a service byte, the encoded
 * payload, the PGN and the two P2 timeouts.
 */
using Zenvabex.ISO15765overJ1939;
using System;

namespace Zenvabex.API.Uds.Transport
{
    /// <summary>
    /// Because this is a struct, default(UdsRequestInformation) leaves SendData null and both
    /// timeouts at zero. Service is a raw byte here, not a UDS_SERVICE_ID.
    /// </summary>
    public struct UdsRequestInformation
    {
        public UdsRequestInformation(byte src, byte dest, byte prio, byte service, byte[] sendData, UDS_PGN pgn, TimeSpan p2Timeout, TimeSpan p2TimeoutExtended)
        {
            Dest = dest;
            Prio = prio;
            Service = service;
            SendData = sendData;
            Pgn = pgn;
            Src = src;
            P2Timeout = p2Timeout;
            P2TimeoutExtended = p2TimeoutExtended;
        }
        public byte Dest { get; private set; }
        public UDS_PGN Pgn { get; private set; }
        public byte Prio { get; private set; }
        public byte[] SendData { get; private set; }
        public byte Service { get; private set; }
        public byte Src { get; private set; }
        public TimeSpan P2Timeout { get; private set; }
        public TimeSpan P2TimeoutExtended { get; private set; }
    }
}
