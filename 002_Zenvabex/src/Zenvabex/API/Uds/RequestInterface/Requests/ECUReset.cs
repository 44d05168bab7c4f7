/*
 * Describes an ECU reset request. A single flag chooses a hard reset when true; the rest of the
 * request is the common addressing and timing from RequestBase.
 */
using System;
using Zenvabex.ISO15765overJ1939;


namespace Zenvabex.API.Uds.RequestInterface.Requests
{
    public class ECUReset : RequestBase
    {
        public ECUReset(byte srcAddress, byte destAddress, UDS_PGN pgn, byte prio, TimeSpan p2Timeout, TimeSpan p2TimeoutExtended, bool hardReset) : base(
            srcAddress, destAddress, pgn, prio, p2Timeout, p2TimeoutExtended)
        {
            HardReset = hardReset;

            Service = UDS_SERVICE_ID.ECU_RESET;
        }

        public bool HardReset { get; private set; }

        public override UDS_SERVICE_ID Service { get; protected set; }
    }
}
