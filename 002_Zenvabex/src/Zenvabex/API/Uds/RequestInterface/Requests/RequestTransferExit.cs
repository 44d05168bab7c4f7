/*
 * Describes the request that ends a transfer. It carries only the common addressing and timing,
 * plus its service id.
 */
using System;
using Zenvabex.ISO15765overJ1939;

namespace Zenvabex.API.Uds.RequestInterface.Requests
{
    public class RequestTransferExit : RequestBase
    {
        public RequestTransferExit(byte srcAddress, byte destAddress, UDS_PGN pgn, byte prio, TimeSpan p2Timeout, TimeSpan p2TimeoutExtended) : base(
            srcAddress, destAddress, pgn, prio, p2Timeout, p2TimeoutExtended)
        {
            Service = UDS_SERVICE_ID.REQUEST_TRANSFER_EXIT;
        }

        public override UDS_SERVICE_ID Service { get; protected set; }
    }
}
