/*
 * Result of a tester present request. It holds only addressing and its service id.
 */
using Zenvabex.ISO15765overJ1939;

namespace Zenvabex.API.Uds.RequestInterface.Responses
{
    public class TesterPresentResponse : ResponseBase
    {
        public TesterPresentResponse(byte srcAddress, byte destAddress, UDS_PGN pgn) : base(srcAddress, destAddress, pgn)
        {
            Service = UDS_SERVICE_ID.TESTER_PRESENT_RESPONSE;
        }

        public override UDS_SERVICE_ID Service { get; protected set; }
    }
}
