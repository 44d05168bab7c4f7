/*
 * Result of a transfer exit request. It carries only the addressing and its service id.
 */
using Zenvabex.ISO15765overJ1939;

namespace Zenvabex.API.Uds.RequestInterface.Responses
{
    public class RequestTransferExitResponse : ResponseBase
    {
        public RequestTransferExitResponse(byte srcAddress, byte destAddress, UDS_PGN pgn) : base(srcAddress, destAddress, pgn)
        {
            Service = UDS_SERVICE_ID.REQUEST_TRANSFER_EXIT_RESPONSE;
        }

        public override UDS_SERVICE_ID Service { get; protected set; }
    }
}
