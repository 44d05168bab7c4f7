/*
 * Result of an ECU reset request. It echoes the hard-reset flag and sets the reset response
 * service id.
 */
using Zenvabex.ISO15765overJ1939;

namespace Zenvabex.API.Uds.RequestInterface.Responses
{
    public class ECUResetResponse : ResponseBase
    {
        public ECUResetResponse(byte srcAddress, byte destAddress, UDS_PGN pgn, bool hardReset) : base(srcAddress, destAddress, pgn)
        {
            HardReset = hardReset;

            Service = UDS_SERVICE_ID.ECU_RESET_RESPONSE;
        }

        public bool HardReset { get; private set; }

        public override UDS_SERVICE_ID Service { get; protected set; }
    }
}
