/*
 * Describes a tester present request. A flag records whether the ECU is asked not to reply; the
 * rest is the common addressing and timing.
 */
using System;
using Zenvabex.ISO15765overJ1939;


namespace Zenvabex.API.Uds.RequestInterface.Requests
{
    public class TesterPresent : RequestBase
    {
        public TesterPresent(byte srcAddress, byte destAddress, UDS_PGN pgn, byte prio, TimeSpan p2Timeout, TimeSpan p2TimeoutExtended, bool suppressResponse) : base(
            srcAddress, destAddress, pgn, prio, p2Timeout, p2TimeoutExtended)
        {
            SuppressResponse = suppressResponse;

            Service = UDS_SERVICE_ID.TESTER_PRESENT;
        }

        public override UDS_SERVICE_ID Service { get; protected set; }

        public bool SuppressResponse { get; private set; }
    }
}
