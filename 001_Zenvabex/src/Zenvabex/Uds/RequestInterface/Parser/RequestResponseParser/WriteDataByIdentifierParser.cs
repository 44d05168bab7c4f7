/*
 * Serializes write data by identifier requests and parses their responses. SerializeRequest gets
 * the data bytes from the injected IDataIdentifierParser, which picks a parser by DID, and
 * prefixes them with the DID high byte first. ParseData only recovers the DID from the first two
 * response bytes.
 */
using Zenvabex.API.Uds.RequestInterface.Requests;
using Zenvabex.API.Uds.RequestInterface.Responses;
using Zenvabex.API.Uds.Transport;
using Zenvabex.Exceptions;
using Zenvabex.ISO15765overJ1939;
using Zenvabex.Properties;
using Zenvabex.Uds.RequestInterface.Parser.RequestResponseParser.DID;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Zenvabex.Uds.RequestInterface.Parser.RequestResponseParser
{
    [ExcludeFromCodeCoverage]
    public class WriteDataByIdentifierParser : IUdsRequestResponseParser
    {
        /// <summary>
        /// Supplied by the constructor and used only for serializing; parsing responses does not
        /// touch it.
        /// </summary>
        private IDataIdentifierParser dataIdentifierParser;

        public WriteDataByIdentifierParser(IDataIdentifierParser dataIdentifierParser)
        {
            this.dataIdentifierParser = dataIdentifierParser;
        }

        public T ParseData<T>(UdsRequestResponse data) where T : IResponse
        {
            // Reversing the two bytes before BitConverter reads them on a little-endian host turns
            // F1 5A into 0xF15A. Fewer than two bytes make GetRange throw.
            var didBytes = data.ReceivedData.GetRange(0, 2).ToArray();
            Array.Reverse(didBytes);
            var did = BitConverter.ToUInt16(didBytes, 0);

            var obj = new WriteDataByIdentifierResponse(data.UdsResponseAddressInformation.AddressInformation.Src,
                data.UdsResponseAddressInformation.AddressInformation.Dest,
                (UDS_PGN)data.UdsResponseAddressInformation.AddressInformation.Pgn,
                did);
            return (dynamic)obj;
        }

        public IResponse ParseData(UdsRequestResponse data)
        {
            return ParseData<WriteDataByIdentifierResponse>(data);
        }

        public UdsRequestInformation SerializeRequest(IRequest request)
        {
            if (request is WriteDataByIdentifier writeDataByIdentifier)
            {
                // The data is serialized first, so an object the identifier parser cannot handle
                // throws before any payload is built.
                byte[] pcvSerialized = dataIdentifierParser.GetData(writeDataByIdentifier.Data);
                var didBytes = BitConverter.GetBytes(writeDataByIdentifier.Data.DID);

                var values = new List<byte>();
                // Index 1 then 0 of the little-endian bytes sends the DID high byte first: 0xF15A
                // goes out as F1 5A, followed by the data bytes.
                values.Add(didBytes[1]);
                values.Add(didBytes[0]);
                values.AddRange(pcvSerialized);

                return new UdsRequestInformation(writeDataByIdentifier.SourceAddress, writeDataByIdentifier.DestinationAddress, writeDataByIdentifier.Prio, (byte)writeDataByIdentifier.Service, values.ToArray(), writeDataByIdentifier.PGN, writeDataByIdentifier.P2Timeout, writeDataByIdentifier.P2TimeoutExtended);
            }

            throw new ZenvabexParseException(string.Format(Resource.ErrorParsingFails, request.Service), nameof(Resource.ErrorParsingFails), new List<object> { request.Service });
        }
    }
}
