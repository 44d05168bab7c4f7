/*
 * Maps the ECU reset service, reducing both directions to a single flag byte. SerializeRequest
 * sends 1 for a hard reset and 0 otherwise. ParseData builds an ECUResetResponse whose
 * power-down-time flag is set from the first response byte.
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
    public class ECUResetParser : IUdsRequestResponseParser
    {

        public T ParseData<T>(UdsRequestResponse data) where T : Zenvabex.API.Uds.RequestInterface.Responses.IResponse
        {
            // Only a first byte of exactly 1 sets the flag; 0 and every other value leave it
            // false. At least one received byte is needed.
            bool powerDownTimeSupported = data.ReceivedData[0] == 1;
            return (dynamic)new ECUResetResponse(data.UdsResponseAddressInformation.AddressInformation.Src,
                data.UdsResponseAddressInformation.AddressInformation.Dest, (UDS_PGN)data.UdsResponseAddressInformation.AddressInformation.Pgn, powerDownTimeSupported);
        }

        public IResponse ParseData(UdsRequestResponse data)
        {
            return ParseData<ECUResetResponse>(data);
        }

        public UdsRequestInformation SerializeRequest(IRequest request)
        {
            // The as cast yields null for other request types, which sends them to the exception
            // below.
            ECUReset eCUReset = request as Zenvabex.API.Uds.RequestInterface.Requests.ECUReset;
            if (eCUReset != null)
            {
                // The flag becomes one payload byte: true gives 1, and false keeps 0.
                byte hardResetByte = 0;
                if(eCUReset.HardReset)
                {
                    hardResetByte = 1;
                }
                return new UdsRequestInformation(request.SourceAddress, request.DestinationAddress, request.Prio,
                (byte)request.Service, new byte[] { hardResetByte }, request.PGN, request.P2Timeout, request.P2TimeoutExtended);
            }
            else
            {
                throw new ZenvabexParseException(string.Format(Resource.ErrorParsingFails, request.Service), "ErrorParsingFails", new List<object> { request.Service });
            }
        }
    }
}
