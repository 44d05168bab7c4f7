/*
 * Result of a write request. It keeps the 16-bit data identifier that was written.
 */
using Zenvabex.ISO15765overJ1939;

namespace Zenvabex.API.Uds.RequestInterface.Responses
{
    public class WriteDataByIdentifierResponse : ResponseBase
    {
        public WriteDataByIdentifierResponse(byte srcAddress, byte destAddress, UDS_PGN pgn, ushort dataIdentifier) : base(srcAddress, destAddress, pgn)
        {
            DataIdentifier = dataIdentifier;

            Service = UDS_SERVICE_ID.WRITE_DATA_BY_IDENTIFIER_RESPONSE;
        }

        public ushort DataIdentifier { get; private set; }

        public override UDS_SERVICE_ID Service { get; protected set; }
    }
}
