/*
 * Result of one transfer data block. It echoes the block sequence counter byte.
 */
using Zenvabex.ISO15765overJ1939;

namespace Zenvabex.API.Uds.RequestInterface.Responses
{
    public class TransferDataResponse : ResponseBase
    {
        public TransferDataResponse(byte srcAddress, byte destAddress, UDS_PGN pgn, byte blockSequenceCounter) : base(srcAddress, destAddress, pgn)
        {
            BlockSequenceCounter = blockSequenceCounter;
            Service = UDS_SERVICE_ID.TRANSFER_DATA_RESPONSE;
        }

        public byte BlockSequenceCounter { get; private set; }

        public override UDS_SERVICE_ID Service { get; protected set; }
    }
}
