/*
 * Handles the diagnostic session control service. SerializeRequest sends the requested session as
 * one byte. ParseData reads the session from the first response byte and the P2 and P2* timeouts
 * from the next four bytes. When the response is too short to hold a timeout, it falls back to the
 * client configuration default and logs a warning to the network-handling logger.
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
    public class DiagnosticSessionControlParser : IUdsRequestResponseParser
    {
        /// <summary>
        /// Source of the default timeouts used when the response leaves them out.
        /// </summary>
        private readonly IUdsClientConfiguration udsClientConfiguration;
        private readonly ILogger logger;

        public DiagnosticSessionControlParser(IUdsClientConfiguration udsClientConfiguration, ILogger logger)
        {
            this.udsClientConfiguration = udsClientConfiguration;
            this.logger = logger;
        }

        public T ParseData<T>(UdsRequestResponse data) where T : Zenvabex.API.Uds.RequestInterface.Responses.IResponse
        {
            // The P2 default stays in milliseconds, while the P2* default is in units of 10 ms;
            // for example, a configured 5000 ms P2* default becomes 500.
            ushort p2Timeout = (ushort)udsClientConfiguration.P2DefaultTimeout.TotalMilliseconds;
            ushort p2TimeoutExtended = (ushort)(udsClientConfiguration.P2DefaultTimeoutExtended.TotalMilliseconds / 10.0);
            // Count > 2 means bytes 1 and 2 exist, so a two-byte response keeps the default. The
            // value BitConverter reads from those bytes is passed through SwapBytes.
            if (data.ReceivedData.Count > 2)
            {
                p2Timeout = SwapBytes(BitConverter.ToUInt16(data.ReceivedData.ToArray(), 1));
            }
            else
            {
                logger.Warn(string.Format("Too short diagnostic session control response received. P2 timeout value is missing and the default value {0} is used.", p2Timeout), LoggerType.NetworkHandling);
            }

            // P2* needs bytes 3 and 4, so a five-byte response is the shortest that carries both
            // timeouts.
            if (data.ReceivedData.Count > 4)
            {
                p2TimeoutExtended = SwapBytes(BitConverter.ToUInt16(data.ReceivedData.ToArray(), 3));
            }
            else
            {
                logger.Warn(String.Format("Too short diagnostic session control response received. P2* timeout value is missing and the default value {0} is used.", p2TimeoutExtended), LoggerType.NetworkHandling);
            }

            // Byte 0 is read in every case, so ReceivedData needs at least one byte even when both
            // timeouts default.
            UDS_SESSION udsSession = (UDS_SESSION)data.ReceivedData[0];
            return (dynamic)new DiagnosticSessionControlResponse(data.UdsResponseAddressInformation.AddressInformation.Src,
                data.UdsResponseAddressInformation.AddressInformation.Dest,
                (UDS_PGN)data.UdsResponseAddressInformation.AddressInformation.Pgn, udsSession, p2Timeout, p2TimeoutExtended);
        }

        public IResponse ParseData(UdsRequestResponse data)
        {
            return ParseData<DiagnosticSessionControlResponse>(data);
        }

        public UdsRequestInformation SerializeRequest(IRequest request)
        {
            DiagnosticSessionControl diagnosticSessionControl = request as Zenvabex.API.Uds.RequestInterface.Requests.DiagnosticSessionControl;
            if (diagnosticSessionControl != null)
            {
                return new UdsRequestInformation(request.SourceAddress, request.DestinationAddress, request.Prio,
                    (byte)request.Service, new byte[] { (byte)diagnosticSessionControl.UdsSession }, request.PGN, request.P2Timeout, request.P2TimeoutExtended);
            }
            else
            {
                throw new ZenvabexParseException(string.Format(Resource.ErrorParsingFails, request.Service), "ErrorParsingFails", new List<object>{request.Service});
            }
        }
    }
}
