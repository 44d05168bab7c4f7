using Zenvabex.API.Uds.RequestInterface.Requests;
using Zenvabex.API.Uds.RequestInterface.Responses;
using Zenvabex.API.Uds.Transport;
using Zenvabex.Exceptions;
using Zenvabex.ISO15765overJ1939;
using Zenvabex.Properties;
using System.Collections.Generic;

namespace Zenvabex.Uds.RequestInterface.Parser.RequestResponseParser
{
    /// <summary>
    /// A parser to parse security access relevant messages.
    /// <see cref="IUdsRequestResponseParser"/>
    /// </summary>
    public class SecurityAccessParser : IUdsRequestResponseParser
    {
        /// <summary>
        /// <see cref="IUdsRequestResponseParser"/>
        /// </summary>
        /// <typeparam name="T">IResponse type.</typeparam>
        /// <param name="response">Data to parse.</param>
        /// <returns>Instance of IResponse</returns>
        public T ParseData<T>(UdsRequestResponse response) where T : IResponse
        {
            // The first received byte is the echoed sub-function (security level); an empty reply
            // throws here because there is nothing to index.
            var sub = response.ReceivedData[0];
            var obj = new SecurityAccessResponse(response.UdsResponseAddressInformation.AddressInformation.Src,
                response.UdsResponseAddressInformation.AddressInformation.Dest,
                (UDS_PGN)response.UdsResponseAddressInformation.AddressInformation.Pgn,
                sub);

            // Odd levels are seed requests, so every byte after the level is the seed; even levels
            // carry no payload and the seed stays empty.
            if (SeedExpected(sub))
                obj.Seed.AddRange(response.ReceivedData.GetRange(1, response.ReceivedData.Count - 1));

            // The dynamic cast defers the conversion to run time, so asking for a T other than
            // SecurityAccessResponse fails only when the call runs.
            return (dynamic)obj;
        }

        /// <summary>
        /// See <see cref="ParseData{T}(UdsRequestResponse)"/>.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public IResponse ParseData(UdsRequestResponse data)
        {
            return ParseData<SecurityAccessResponse>(data);
        }

        public UdsRequestInformation SerializeRequest(IRequest request)
        {
            if (request is SecurityAccess securityAccess)
            {
                var values = new List<byte>();
                // The request payload is the level byte followed by the key bytes; the service
                // byte is passed separately below.
                values.Add(securityAccess.SecLevel);
                values.AddRange(securityAccess.SecKey);

                return new UdsRequestInformation(request.SourceAddress, request.DestinationAddress, request.Prio, (byte)request.Service, values.ToArray(), request.PGN, request.P2Timeout, request.P2TimeoutExtended);
            }

            throw new ZenvabexParseException(string.Format(Resource.ErrorParsingFails, request.Service), nameof(Resource.ErrorParsingFails), new List<object> { request.Service });
        }

        #region internal methods
        /// <summary>
        /// Indicates if the security level is a seed level.
        /// </summary>
        /// <param name="seclevel">Security level number.</param>
        /// <returns><code>true</code> for seed level, <code>false</code> for key level.</returns>
        private bool SeedExpected(byte seclevel)
        {
            // Odd values count as seed requests, for example 0x01 or 0x03, while even values such
            // as 0x02 are key sends.
            return seclevel %2 != 0;
        }
        #endregion
    }
}
