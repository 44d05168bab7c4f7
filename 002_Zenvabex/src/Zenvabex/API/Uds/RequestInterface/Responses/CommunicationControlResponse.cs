/*
 * Result of a communication control request. It keeps the communication type byte and the
 * addressing from ResponseBase, and tags itself with the response service id.
 */
using Zenvabex.ISO15765overJ1939;

namespace Zenvabex.API.Uds.RequestInterface.Responses
{
    public class CommunicationControlResponse : ResponseBase
    {
        public CommunicationControlResponse(byte srcAddress, byte destAddress, UDS_PGN pgn, byte communicationType) : base(srcAddress, destAddress, pgn)
        {
            CommunicationType = communicationType;

            Service = UDS_SERVICE_ID.COMMUNICATION_CONTROL_RESPONSE;
        }

        public byte CommunicationType { get; private set; }

        public override UDS_SERVICE_ID Service { get; protected set; }
    }
}
