/*
 * Maps the DTC setting control service. SerializeRequest writes the setting type of a
 * ControlDTCSetting request as the single payload byte. ParseData reads the first received byte
 * back as a UDS_SVC_DTC_SETTING_TYPE inside a ControlDTCSettingResponse.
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
    public class ControlDTCSettingParser : IUdsRequestResponseParser
    {
        public T ParseData<T>(UdsRequestResponse data) where T : Zenvabex.API.Uds.RequestInterface.Responses.IResponse
        {
            // The first received byte is cast to the enum without a range check, so a value the
            // enum does not name is kept as its number.
            return (dynamic)new ControlDTCSettingResponse(data.UdsResponseAddressInformation.AddressInformation.Src,
                data.UdsResponseAddressInformation.AddressInformation.Dest, (UDS_PGN)data.UdsResponseAddressInformation.AddressInformation.Pgn, (UDS_SVC_DTC_SETTING_TYPE)data.ReceivedData[0]);
        }

        public IResponse ParseData(UdsRequestResponse data)
        {
            return ParseData<ControlDTCSettingResponse>(data);
        }

        public UdsRequestInformation SerializeRequest(IRequest request)
        {
            ControlDTCSetting controlDTCSetting = request as Zenvabex.API.Uds.RequestInterface.Requests.ControlDTCSetting;
            if (controlDTCSetting != null)
            {
                return new UdsRequestInformation(request.SourceAddress, request.DestinationAddress, request.Prio,
                    (byte)request.Service, new byte[] { (byte)controlDTCSetting.DtcSettingType }, request.PGN, request.P2Timeout, request.P2TimeoutExtended);
            }
            else
            {
                // Any request that is not a ControlDTCSetting is rejected, with the service number
                // in both the message and the argument list.
                throw new ZenvabexParseException(string.Format(Resource.ErrorParsingFails, request.Service), "ErrorParsingFails", new List<object> { request.Service });
            }
        }
    }
}
