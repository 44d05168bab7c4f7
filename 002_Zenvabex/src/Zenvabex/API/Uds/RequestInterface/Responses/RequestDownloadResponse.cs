/*
 * Result of a download request. It keeps the length format and the maximum block length as 32-bit
 * values, stored as given.
 */
using Zenvabex.ISO15765overJ1939;

namespace Zenvabex.API.Uds.RequestInterface.Responses
{
    public class RequestDownloadResponse : ResponseBase
    {
        public RequestDownloadResponse(byte srcAddress, byte destAddress, UDS_PGN pgn, uint lengthFormat, uint maxNumberOfBlockLength) : base(srcAddress, destAddress, pgn)
        {
            LengthFormat = lengthFormat;
            MaxNumberOfBlockLength = maxNumberOfBlockLength;

            Service = UDS_SERVICE_ID.REQUEST_DOWNLOAD_RESPONSE;
        }

        public uint LengthFormat { get; private set; }
        public uint MaxNumberOfBlockLength { get; private set; }
        public override UDS_SERVICE_ID Service { get; protected set; }
    }
}
