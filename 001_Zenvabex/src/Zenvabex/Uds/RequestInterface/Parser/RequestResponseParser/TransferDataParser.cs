/*
 * Serializes transfer data requests as a block sequence counter followed by the parameter record.
 * Parses a response into its addressing plus the first payload byte.
 */
using Zenvabex.API.Uds.RequestInterface.Requests;
using Zenvabex.API.Uds.RequestInterface.Responses;
using Zenvabex.API.Uds.Transport;
using Zenvabex.Exceptions;
using Zenvabex.ISO15765overJ1939;
using Zenvabex.Properties;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Zenvabex.Uds.RequestInterface.Parser.RequestResponseParser
{
    [ExcludeFromCodeCoverage]
    public class TransferDataParser : IUdsRequestResponseParser
    {
        public T ParseData<T>(UdsRequestResponse data) where T : IResponse
        {
            // Only ReceivedData[0] is kept as the response's data value. Trailing bytes are
            // dropped, and an empty payload makes the index read throw.
            var obj = new TransferDataResponse(data.UdsResponseAddressInformation.AddressInformation.Src,
                data.UdsResponseAddressInformation.AddressInformation.Dest,
                (UDS_PGN)data.UdsResponseAddressInformation.AddressInformation.Pgn,
                data.ReceivedData[0]);
            return (dynamic)obj;
        }

        public IResponse ParseData(UdsRequestResponse data)
        {
            return ParseData<TransferDataResponse>(data);
        }

        public UdsRequestInformation SerializeRequest(IRequest request)
        {
            if (request is TransferData transferData)
            {
                var values = new List<byte>();
                // The payload is the counter followed by the record, so counter 0x01 with record
                // AA BB gives 01 AA BB.
                values.Add(transferData.BlockSequenceCounter);
                values.AddRange(transferData.TransferRequestParameterRecord);

                return new UdsRequestInformation(request.SourceAddress, request.DestinationAddress, request.Prio, (byte)request.Service, values.ToArray(), request.PGN, request.P2Timeout, request.P2TimeoutExtended);
            }

            // Any request that is not TransferData is rejected.
            throw new ZenvabexParseException(string.Format(Resource.ErrorParsingFails, request.Service), nameof(Resource.ErrorParsingFails), new List<object> { request.Service });
        }
    }
}
