/*
 * Handles tester present messages. A response is reduced to its source, destination and PGN, and a
 * request is serialized to a single sub-function byte.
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
    public class TesterPresentParser : IUdsRequestResponseParser
    {
        public T ParseData<T>(UdsRequestResponse data) where T : IResponse
        {
            // No payload byte is read, so a response with empty data still parses.
            var obj = new TesterPresentResponse(data.UdsResponseAddressInformation.AddressInformation.Src,
                data.UdsResponseAddressInformation.AddressInformation.Dest,
                (UDS_PGN)data.UdsResponseAddressInformation.AddressInformation.Pgn);
            return (dynamic)obj;
        }

        public IResponse ParseData(UdsRequestResponse data)
        {
            return ParseData<TesterPresentResponse>(data);
        }

        public UdsRequestInformation SerializeRequest(IRequest request)
        {
            if (request is TesterPresent testerPresent)
            {
                // The default 0x00 leaves responses enabled; 0x80 sets the top bit, which asks the
                // ECU to suppress its positive response.
                byte controlByte = 0x00;
                if (testerPresent.SuppressResponse)
                {
                    controlByte = 0x80;
                }
                return new UdsRequestInformation(request.SourceAddress, request.DestinationAddress, request.Prio, (byte)request.Service, new byte[] { controlByte }, request.PGN, request.P2Timeout, request.P2TimeoutExtended);
            }

            // Requests of any other type are rejected, with the service named in the exception
            // arguments.
            throw new ZenvabexParseException(string.Format(Resource.ErrorParsingFails, request.Service), nameof(Resource.ErrorParsingFails), new List<object> { request.Service });
        }
    }
}
