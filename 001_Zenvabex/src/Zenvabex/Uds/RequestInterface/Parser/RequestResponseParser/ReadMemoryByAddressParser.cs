/*
 * Maps the read-memory-by-address service. SerializeRequest builds a fixed nine-byte payload: one
 * format byte, then four address bytes and four size bytes, each most significant first on a
 * little-endian host. ParseData does no decoding and passes the whole received byte list to
 * ReadMemoryByAddressResponse.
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
using System;

namespace Zenvabex.Uds.RequestInterface.Parser.RequestResponseParser
{
    public class ReadMemoryByAddressParser : IUdsRequestResponseParser
    {
        public T ParseData<T>(UdsRequestResponse data) where T : Zenvabex.API.Uds.RequestInterface.Responses.IResponse
        {
            // ReceivedData is passed whole with no length check, so this method does not fail on
            // an empty list.
            return (dynamic)new ReadMemoryByAddressResponse(data.UdsResponseAddressInformation.AddressInformation.Src,
                data.UdsResponseAddressInformation.AddressInformation.Dest, (UDS_PGN)data.UdsResponseAddressInformation.AddressInformation.Pgn,
                data.ReceivedData);
        }

        public IResponse ParseData(UdsRequestResponse data)
        {
            return ParseData<ReadMemoryByAddressResponse>(data);
        }

        public UdsRequestInformation SerializeRequest(IRequest request)
        {
            // Other request types give null here and are rejected below.
            ReadMemoryByAddress readMemoryByAddressRequest = request as Zenvabex.API.Uds.RequestInterface.Requests.ReadMemoryByAddress;
            if (readMemoryByAddressRequest != null)
            {
                // Indices 3 down to 0 take the low four bytes of each value, high byte first on a
                // little-endian host; for example, address 0x00012345 becomes 00 01 23 45.
                byte[] addressArray = BitConverter.GetBytes(readMemoryByAddressRequest.Address);
                byte[] sizeArray = BitConverter.GetBytes(readMemoryByAddressRequest.Size);
                //formatIdentifier should always be 0x44 (--> 4 bytes address, 4 bytes size)
                return new UdsRequestInformation(request.SourceAddress, request.DestinationAddress, request.Prio,
                (byte)request.Service, new byte[] { 0x44, addressArray[3], addressArray[2], addressArray[1], addressArray[0],
                    sizeArray[3], sizeArray[2], sizeArray[1], sizeArray[0]}, request.PGN, request.P2Timeout, request.P2TimeoutExtended);
            }
            else
            {
                throw new ZenvabexParseException(string.Format(Resource.ErrorParsingFails, request.Service), "ErrorParsingFails", new List<object> { request.Service });
            }
        }
    }
}
