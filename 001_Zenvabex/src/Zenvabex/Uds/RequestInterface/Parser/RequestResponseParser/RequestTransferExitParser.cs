/*
 * Maps the request transfer exit service, with no payload in either direction. ParseData keeps
 * only the addressing of the response. SerializeRequest sends just the service byte with the
 * addressing, priority and timeouts.
 */
using Zenvabex.API.Uds.Transport;
using Zenvabex.API.Uds.RequestInterface.Responses;
using Zenvabex.API.Uds.RequestInterface.Requests;
using Zenvabex.API.Uds.RequestInterface;
using static Zenvabex.Util.Utils;
using Zenvabex.Exceptions;
using Zenvabex.Properties;
using Zenvabex.Exceptions.Uds;
using Zenvabex.API.Logging;
using Zenvabex.ISO15765overJ1939;
using Zenvabex.API.Uds;
using Zenvabex.Uds.RequestInterface;

namespace Zenvabex.Uds.RequestInterface.Parser.RequestResponseParser
{
    public class RequestTransferExitParser : IUdsRequestResponseParser
    {
        public T ParseData<T>(UdsRequestResponse data) where T : Zenvabex.API.Uds.RequestInterface.Responses.IResponse
        {
            // Received bytes are not read, so a response of any length is accepted.
            return (dynamic)new RequestTransferExitResponse(data.UdsResponseAddressInformation.AddressInformation.Src,
                data.UdsResponseAddressInformation.AddressInformation.Dest, (UDS_PGN)data.UdsResponseAddressInformation.AddressInformation.Pgn);
        }

        public IResponse ParseData(UdsRequestResponse data)
        {
            return ParseData<RequestTransferExitResponse>(data);
        }

        public UdsRequestInformation SerializeRequest(IRequest request)
        {
            // No type check is made here, so any IRequest is serialized with an empty parameter
            // array and its own service number.
            return new UdsRequestInformation(request.SourceAddress, request.DestinationAddress, request.Prio,
                (byte)request.Service, new byte[] { },  request.PGN, request.P2Timeout, request.P2TimeoutExtended);
        }
    }
}
