/*
 * Maps the request download service. SerializeRequest concatenates the data format byte, the
 * address-and-length format byte, and the request's memory address and size bytes. ParseData reads
 * the high nibble of the first response byte as the width, in bytes, of the maximum block length
 * field that follows it. It decodes that most-significant-first field into a uint and rejects
 * widths outside 1 to 4 with a logged error and a ZenvabexUdsClientException.
 */
using Zenvabex.API.Logging;
using Zenvabex.API.Uds.RequestInterface.Responses;
using Zenvabex.API.Uds.Transport;
using Zenvabex.Exceptions.Uds;
using Zenvabex.ISO15765overJ1939;
using System;
using System.Collections.Generic;
using Zenvabex.API.Uds.RequestInterface;
using static Zenvabex.Util.Utils;
using Zenvabex.Exceptions;
using Zenvabex.Properties;
using Zenvabex.API.Uds;
using Zenvabex.Uds.RequestInterface;
using Zenvabex.API.Uds.RequestInterface.Requests;

namespace Zenvabex.Uds.RequestInterface.Parser.RequestResponseParser
{
    public class RequestDownloadParser : IUdsRequestResponseParser
    {
        /// <summary>
        /// Tag passed to the logger with the error below.
        /// </summary>
        private const string TAG = "SvcRequestDownloadResultParser";

        /// <summary>
        /// The length field starts right after the format byte at index 0.
        /// </summary>
        private const int MAX_NUMBER_OF_BLOCK_LENGTH_START_INDEX = 1;
        private readonly ILogger logger;

        public RequestDownloadParser(ILogger logger)
        {
            this.logger = logger;
        }

        public T ParseData<T>(UdsRequestResponse response) where T : Zenvabex.API.Uds.RequestInterface.Responses.IResponse
        {
            uint dBlength = 0;

            // Only the high nibble counts and the low nibble is ignored; for example, 0x20 means a
            // two-byte block length.
            byte lengthOfMaxNumberOfBlockLength = (byte)((response.ReceivedData[0] & 0xF0) >> 4);

            if (lengthOfMaxNumberOfBlockLength == 1)
            {
                //only one byte
                dBlength = response.ReceivedData[MAX_NUMBER_OF_BLOCK_LENGTH_START_INDEX];
            }
            else if (lengthOfMaxNumberOfBlockLength == 2)
            {
                //only two byte
                Byte[] dBlenghtArray = new Byte[lengthOfMaxNumberOfBlockLength];
                Buffer.BlockCopy(response.ReceivedData.ToArray(), MAX_NUMBER_OF_BLOCK_LENGTH_START_INDEX, dBlenghtArray, 0, lengthOfMaxNumberOfBlockLength);
                Array.Reverse(dBlenghtArray);
                // For example, bytes 0F FF are reversed to FF 0F and read as 0x0FFF, which is
                // 4095, on a little-endian host.
                dBlength = BitConverter.ToUInt16(dBlenghtArray, 0);
            }
            else if (lengthOfMaxNumberOfBlockLength == 4 || lengthOfMaxNumberOfBlockLength == 3)
            {
                //four byte
                Byte[] dBlenghtArray = new Byte[4];
                // Three-byte values are copied one slot in so the leading byte stays zero: 01 00
                // 00 fills 00 01 00 00, which after reversal reads as 0x10000, or 65536.
                var startOffsetOfCopy = 4 - lengthOfMaxNumberOfBlockLength;
                Buffer.BlockCopy(response.ReceivedData.ToArray(), MAX_NUMBER_OF_BLOCK_LENGTH_START_INDEX, dBlenghtArray, startOffsetOfCopy, lengthOfMaxNumberOfBlockLength);
                Array.Reverse(dBlenghtArray);
                dBlength = BitConverter.ToUInt32(dBlenghtArray, 0);
            }
            else
            {
                // A width of 0, or of 5 to 15, lands here.
                logger.Error(TAG, "SERVICE: RequestDownload Response ERROR: More than 4 bytes in length format not allowed", LoggerType.NetworkHandling);
                throw new ZenvabexUdsClientException(Resource.ErrorRequestDownloadResponseERROR, "ErrorRequestDownloadResponseERROR", new List<object>());
            }

            return (dynamic)new RequestDownloadResponse(response.UdsResponseAddressInformation.AddressInformation.Src,
                response.UdsResponseAddressInformation.AddressInformation.Dest, (UDS_PGN)response.UdsResponseAddressInformation.AddressInformation.Pgn, lengthOfMaxNumberOfBlockLength, dBlength);
        }

        public IResponse ParseData(UdsRequestResponse data)
        {
            return ParseData<RequestDownloadResponse>(data);
        }

        public UdsRequestInformation SerializeRequest(IRequest request)
        {
            RequestDownload requestDownload = request as Zenvabex.API.Uds.RequestInterface.Requests.RequestDownload;
            if (requestDownload != null)
            {
                List<byte> fullRequest = new List<byte>();
                fullRequest.Add(requestDownload.DataFormatIdentifier);
                fullRequest.Add(requestDownload.AddressAndLengthFormatIdentifier);
                // Address and size are appended as stored, so their byte order and lengths must
                // already match the format byte.
                fullRequest.AddRange(requestDownload.MemoryAddress);
                fullRequest.AddRange(requestDownload.MemorySize);

                return new UdsRequestInformation(request.SourceAddress, request.DestinationAddress, request.Prio,
                    (byte)request.Service, fullRequest.ToArray(), request.PGN, request.P2Timeout, request.P2TimeoutExtended);
            }
            else
            {
                throw new ZenvabexParseException(string.Format(Resource.ErrorParsingFails, request.Service), "ErrorParsingFails", new List<object> { request.Service });
            }
        }
    }
}
