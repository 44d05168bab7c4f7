/*
 * Common base for responses, and through RequestBase for requests too. It stores source address,
 * destination address and PGN once at construction.
 */
using Zenvabex.ISO15765overJ1939;

namespace Zenvabex.API.Uds.RequestInterface.Responses
{
    public abstract class ResponseBase : IResponse
    {
        protected ResponseBase(byte srcAddress, byte destAddress, UDS_PGN pgn)
        {
            DestinationAddress = destAddress;
            SourceAddress = srcAddress;
            PGN = pgn;
        }

        public byte DestinationAddress { get; private set; }

        public UDS_PGN PGN { get; private set; }

        public byte SourceAddress { get; private set; }

        /// <summary>
        /// Each subclass overrides Service and assigns it in its own constructor.
        /// </summary>
        public abstract UDS_SERVICE_ID Service { get; protected set; }
    }
}
