/*
 * Converts the communication control service between its request object and raw bytes. ParseData
 * builds a CommunicationControlResponse from the source, destination and PGN of the response
 * address plus the first received byte. SerializeRequest turns a CommunicationControl request into
 * a two-byte payload, carried with its addressing, priority and P2 timeouts.
 */
using Zenvabex.API.Uds.Transport;
using Zenvabex.API.Uds.RequestInterface.Responses;
using Zenvabex.API.Uds.RequestInterface.Requests;
using System.Collections.Generic;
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
    public class CommunicationControlParser : IUdsRequestResponseParser
    {
        public T ParseData<T>(UdsRequestResponse data) where T : Zenvabex.API.Uds.RequestInterface.Responses.IResponse
        {
            // The dynamic cast lets the concrete response be returned as T, and a T the response
            // cannot be converted to fails at run time. ReceivedData must hold at least one byte.
            return (dynamic)new CommunicationControlResponse(data.UdsResponseAddressInformation.AddressInformation.Src,
                data.UdsResponseAddressInformation.AddressInformation.Dest, (UDS_PGN)data.UdsResponseAddressInformation.AddressInformation.Pgn,
                data.ReceivedData[0]);
        }

        public IResponse ParseData(UdsRequestResponse data)
        {
            return ParseData<CommunicationControlResponse>(data);
        }

        public UdsRequestInformation SerializeRequest(IRequest request)
        {
            CommunicationControl communicationControlRequest = request as CommunicationControl;
            if (communicationControlRequest != null)
            {
                // The payload is control type, then communication type; the service byte is passed
                // separately from it.
                return new UdsRequestInformation(communicationControlRequest.SourceAddress, communicationControlRequest.DestinationAddress, communicationControlRequest.Prio,
                    (byte)communicationControlRequest.Service, new byte[] { communicationControlRequest.ControlType, communicationControlRequest.CommunicationType }, communicationControlRequest.PGN, communicationControlRequest.P2Timeout, communicationControlRequest.P2TimeoutExtended);
            }
            else
            {
                throw new ZenvabexParseException(string.Format(Resource.ErrorParsingFails, request.Service), "ErrorParsingFails", new List<object>{request.Service});
            }
        }
    }
}
