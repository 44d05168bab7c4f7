/*
 * Maps the read-data-by-identifier service. SerializeRequest writes the identifier as two bytes,
 * high byte first on a little-endian host. ParseData reads that two-byte identifier back from the
 * start of the response. It then hands the identifier and the remaining bytes to the injected
 * IDataIdentifierParser and wraps the result in a ReadDataByIdentifierResponse.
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
using Zenvabex.Uds.RequestInterface.Parser.RequestResponseParser.DID;
using System;
using Zenvabex.API.Uds.DID;

namespace Zenvabex.Uds.RequestInterface.Parser.RequestResponseParser
{
    public class ReadDataByIdentifierParser : IUdsRequestResponseParser
    {
        /// <summary>
        /// Decodes the data record for a given identifier; this class only splits the identifier
        /// off.
        /// </summary>
        private readonly IDataIdentifierParser dataIdentifierParser;

        public ReadDataByIdentifierParser(IDataIdentifierParser dataIdentifierParser)
        {
            this.dataIdentifierParser = dataIdentifierParser;
        }

        public T ParseData<T>(UdsRequestResponse data) where T : Zenvabex.API.Uds.RequestInterface.Responses.IResponse
        {
            //swap bytes
            var identifierBytes = data.ReceivedData.GetRange(0,2).ToArray();
            // Reversing before BitConverter turns the high-byte-first pair into the number on a
            // little-endian host: F1 90 becomes 90 F1, which reads as 0xF190.
            Array.Reverse(identifierBytes);
            UInt16 identifier = BitConverter.ToUInt16(identifierBytes, 0);
            // Everything after the identifier is the record, which may be empty; a response
            // shorter than two bytes makes GetRange throw.
            byte[] dataByte = data.ReceivedData.GetRange(2, data.ReceivedData.Count - 2).ToArray();
            IDiagnosticIdentifier diagnosticIdentifier = dataIdentifierParser.Parse(dataByte, identifier);
            return (dynamic)new ReadDataByIdentifierResponse(data.UdsResponseAddressInformation.AddressInformation.Src,
                data.UdsResponseAddressInformation.AddressInformation.Dest, (UDS_PGN)data.UdsResponseAddressInformation.AddressInformation.Pgn, diagnosticIdentifier);
        }

        public IResponse ParseData(UdsRequestResponse data)
        {
            return ParseData<ReadDataByIdentifierResponse>(data);
        }

        public UdsRequestInformation SerializeRequest(IRequest request)
        {
            ReadDataByIdentifier readDataByIdentifier = request as Zenvabex.API.Uds.RequestInterface.Requests.ReadDataByIdentifier;
            if (readDataByIdentifier != null)
            {
                // Indices 1 then 0 take the two low bytes of the identifier, most significant
                // first on a little-endian host, so 0xF190 is sent as F1 90.
                byte[] identifierBytes = BitConverter.GetBytes(readDataByIdentifier.Identifier);
                return new UdsRequestInformation(request.SourceAddress, request.DestinationAddress, request.Prio,
                (byte)request.Service, new byte[] { identifierBytes[1], identifierBytes[0] }, request.PGN, request.P2Timeout, request.P2TimeoutExtended);
            }
            else
            {
                throw new ZenvabexParseException(string.Format(Resource.ErrorParsingFails, request.Service), "ErrorParsingFails", new List<object> { request.Service });
            }
        }
    }
}
