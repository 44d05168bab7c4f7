/*
 * Routes UDS messages to per-service parsers and serializers. The constructor builds two lookup
 * tables over the same thirteen parser instances. One is keyed by service ID and holds both the
 * request ID and the positive-response ID (request ID plus 0x40); the other is keyed by response
 * type. ParseData<T> picks a parser by the requested response type, ParseData picks one by the
 * service ID in the received address information, and SerializeRequest picks one by the request's
 * service. Failures inside a parser are logged with the raw bytes and addresses, then wrapped in
 * ZenvabexParseException; lookup misses throw that exception without logging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenvabex.API.Logging;
using Zenvabex.API.Uds.RequestInterface;
using Zenvabex.API.Uds.RequestInterface.Requests;
using Zenvabex.API.Uds.RequestInterface.Responses;
using Zenvabex.API.Uds.Transport;
using Zenvabex.Exceptions;
using Zenvabex.Uds.RequestInterface.Parser.RequestResponseParser;
using Zenvabex.Uds.RequestInterface.Parser.RequestResponseParser.DID;
using Zenvabex.API.Uds;

namespace Zenvabex.Uds
{
    public class UdsRequestResponseParser : IUdsRequestResponseParser
    {
        /// <summary>
        /// Added to a request service ID to get its positive-response ID; for example, 0x22 becomes
        /// 0x62.
        /// </summary>
        private const byte POSITIVE_RESPONSE_OFFSET = 0x40;
        /// <summary>
        /// Maps a response type to its parser; only ParseData&lt;T&gt; reads it.
        /// </summary>
        private Dictionary<Type, IUdsRequestResponseParser> messageParsers;
        /// <summary>
        /// Maps a service ID to its parser. Each service appears twice, under its request ID and
        /// its response ID, so both resolve to one instance.
        /// </summary>
        private Dictionary<UDS_SERVICE_ID, IUdsRequestResponseParser> messageParsersMappingToServiceId;
        private ILogger logger;

        public UdsRequestResponseParser(
            ILogger logger,
            IDataIdentifierParser dataIdentifierParser,
            IUdsClientConfiguration udsClientConfiguration)
        {
            this.logger = logger;
            this.messageParsers = new Dictionary<Type, IUdsRequestResponseParser>();
            // Dictionary.Add throws ArgumentException on a duplicate key. A service whose request
            // ID plus 0x40 equals another registered ID would therefore make this constructor
            // fail.
            this.messageParsersMappingToServiceId = new Dictionary<UDS_SERVICE_ID, IUdsRequestResponseParser>();
            
            // Communication control
            this.messageParsersMappingToServiceId.Add(UDS_SERVICE_ID.COMMUNICATION_CONTROL, new CommunicationControlParser());
            // Reads back the instance just added, so the response ID and the response type share
            // it instead of getting new parsers.
            this.messageParsersMappingToServiceId.Add(UDS_SERVICE_ID.COMMUNICATION_CONTROL + POSITIVE_RESPONSE_OFFSET, this.messageParsersMappingToServiceId[UDS_SERVICE_ID.COMMUNICATION_CONTROL]);
            this.messageParsers.Add(typeof(CommunicationControlResponse), this.messageParsersMappingToServiceId[UDS_SERVICE_ID.COMMUNICATION_CONTROL]);

            // Control DTC Setting
            this.messageParsersMappingToServiceId.Add(UDS_SERVICE_ID.CONTROL_DTC_SETTING, new ControlDTCSettingParser());
            this.messageParsersMappingToServiceId.Add(UDS_SERVICE_ID.CONTROL_DTC_SETTING + POSITIVE_RESPONSE_OFFSET, this.messageParsersMappingToServiceId[UDS_SERVICE_ID.CONTROL_DTC_SETTING]);
            this.messageParsers.Add(typeof(ControlDTCSettingResponse), this.messageParsersMappingToServiceId[UDS_SERVICE_ID.CONTROL_DTC_SETTING]);

            // ECU Reset
            this.messageParsersMappingToServiceId.Add(UDS_SERVICE_ID.ECU_RESET, new ECUResetParser());
            this.messageParsersMappingToServiceId.Add(UDS_SERVICE_ID.ECU_RESET + POSITIVE_RESPONSE_OFFSET, this.messageParsersMappingToServiceId[UDS_SERVICE_ID.ECU_RESET]);
            this.messageParsers.Add(typeof(ECUResetResponse), this.messageParsersMappingToServiceId[UDS_SERVICE_ID.ECU_RESET]);

            // Diagnostic Session Control
            this.messageParsersMappingToServiceId.Add(UDS_SERVICE_ID.DIAGNOSTIC_SESSION_CONTROL, new DiagnosticSessionControlParser(udsClientConfiguration, logger));
            this.messageParsersMappingToServiceId.Add(UDS_SERVICE_ID.DIAGNOSTIC_SESSION_CONTROL + POSITIVE_RESPONSE_OFFSET, this.messageParsersMappingToServiceId[UDS_SERVICE_ID.DIAGNOSTIC_SESSION_CONTROL]);
            this.messageParsers.Add(typeof(DiagnosticSessionControlResponse), this.messageParsersMappingToServiceId[UDS_SERVICE_ID.DIAGNOSTIC_SESSION_CONTROL]);

            // Read Data By Identifier
            this.messageParsersMappingToServiceId.Add(UDS_SERVICE_ID.READ_DATA_BY_IDENTIFIER, new ReadDataByIdentifierParser(dataIdentifierParser));
            this.messageParsersMappingToServiceId.Add(UDS_SERVICE_ID.READ_DATA_BY_IDENTIFIER + POSITIVE_RESPONSE_OFFSET, this.messageParsersMappingToServiceId[UDS_SERVICE_ID.READ_DATA_BY_IDENTIFIER]);
            this.messageParsers.Add(typeof(ReadDataByIdentifierResponse), this.messageParsersMappingToServiceId[UDS_SERVICE_ID.READ_DATA_BY_IDENTIFIER]);

            // Read Memory By Address
            this.messageParsersMappingToServiceId.Add(UDS_SERVICE_ID.READ_MEMORY_BY_ADDRESS, new ReadMemoryByAddressParser());
            this.messageParsersMappingToServiceId.Add(UDS_SERVICE_ID.READ_MEMORY_BY_ADDRESS + POSITIVE_RESPONSE_OFFSET, this.messageParsersMappingToServiceId[UDS_SERVICE_ID.READ_MEMORY_BY_ADDRESS]);
            this.messageParsers.Add(typeof(ReadMemoryByAddressResponse), this.messageParsersMappingToServiceId[UDS_SERVICE_ID.READ_MEMORY_BY_ADDRESS]);

            // Request Download
            this.messageParsersMappingToServiceId.Add(UDS_SERVICE_ID.REQUEST_DOWNLOAD, new RequestDownloadParser(this.logger));
            this.messageParsersMappingToServiceId.Add(UDS_SERVICE_ID.REQUEST_DOWNLOAD + POSITIVE_RESPONSE_OFFSET, this.messageParsersMappingToServiceId[UDS_SERVICE_ID.REQUEST_DOWNLOAD]);
            this.messageParsers.Add(typeof(RequestDownloadResponse), this.messageParsersMappingToServiceId[UDS_SERVICE_ID.REQUEST_DOWNLOAD]);

            // Request Transfer Exit
            this.messageParsersMappingToServiceId.Add(UDS_SERVICE_ID.REQUEST_TRANSFER_EXIT, new RequestTransferExitParser());
            this.messageParsersMappingToServiceId.Add(UDS_SERVICE_ID.REQUEST_TRANSFER_EXIT + POSITIVE_RESPONSE_OFFSET, this.messageParsersMappingToServiceId[UDS_SERVICE_ID.REQUEST_TRANSFER_EXIT]);
            this.messageParsers.Add(typeof(RequestTransferExitResponse), this.messageParsersMappingToServiceId[UDS_SERVICE_ID.REQUEST_TRANSFER_EXIT]);

            // Routine Control
            this.messageParsersMappingToServiceId.Add(UDS_SERVICE_ID.ROUTINE_CONTROL,  new RequestInterface.Parser.RequestResponseParser.RoutineControlMsgParser.RoutineControlParser());
            this.messageParsersMappingToServiceId.Add(UDS_SERVICE_ID.ROUTINE_CONTROL + POSITIVE_RESPONSE_OFFSET, this.messageParsersMappingToServiceId[UDS_SERVICE_ID.ROUTINE_CONTROL]);
            this.messageParsers.Add(typeof(RoutineControlResponse), this.messageParsersMappingToServiceId[UDS_SERVICE_ID.ROUTINE_CONTROL]);

            // Security Access
            this.messageParsersMappingToServiceId.Add(UDS_SERVICE_ID.SECURITY_ACCESS, new SecurityAccessParser());
            this.messageParsersMappingToServiceId.Add(UDS_SERVICE_ID.SECURITY_ACCESS + POSITIVE_RESPONSE_OFFSET, this.messageParsersMappingToServiceId[UDS_SERVICE_ID.SECURITY_ACCESS]);
            this.messageParsers.Add(typeof(SecurityAccessResponse), this.messageParsersMappingToServiceId[UDS_SERVICE_ID.SECURITY_ACCESS]);

            // Tester Present
            this.messageParsersMappingToServiceId.Add(UDS_SERVICE_ID.TESTER_PRESENT, new TesterPresentParser());
            this.messageParsersMappingToServiceId.Add(UDS_SERVICE_ID.TESTER_PRESENT + POSITIVE_RESPONSE_OFFSET, this.messageParsersMappingToServiceId[UDS_SERVICE_ID.TESTER_PRESENT]);
            this.messageParsers.Add(typeof(TesterPresentResponse), this.messageParsersMappingToServiceId[UDS_SERVICE_ID.TESTER_PRESENT]);

            // Transfer Data
            this.messageParsersMappingToServiceId.Add(UDS_SERVICE_ID.TRANSFER_DATA, new TransferDataParser());
            this.messageParsersMappingToServiceId.Add(UDS_SERVICE_ID.TRANSFER_DATA + POSITIVE_RESPONSE_OFFSET, this.messageParsersMappingToServiceId[UDS_SERVICE_ID.TRANSFER_DATA]);
            this.messageParsers.Add(typeof(TransferDataResponse), this.messageParsersMappingToServiceId[UDS_SERVICE_ID.TRANSFER_DATA]);

            // Write Data By Identifier
            this.messageParsersMappingToServiceId.Add(UDS_SERVICE_ID.WRITE_DATA_BY_IDENTIFIER, new WriteDataByIdentifierParser(dataIdentifierParser));
            this.messageParsersMappingToServiceId.Add(UDS_SERVICE_ID.WRITE_DATA_BY_IDENTIFIER + POSITIVE_RESPONSE_OFFSET, this.messageParsersMappingToServiceId[UDS_SERVICE_ID.WRITE_DATA_BY_IDENTIFIER]);
            this.messageParsers.Add(typeof(WriteDataByIdentifierResponse), this.messageParsersMappingToServiceId[UDS_SERVICE_ID.WRITE_DATA_BY_IDENTIFIER]);
        }

        /// <summary>
        /// The parser is chosen by T alone, not by the service ID inside data. A payload for
        /// another service therefore goes to T's parser. Any exception from that parser is logged
        /// and rethrown as ZenvabexParseException, with the original as the inner exception.
        /// </summary>
        public T ParseData<T>(UdsRequestResponse data) where T : IResponse
        {
            // A response type not registered here falls through to the throw below, outside the
            // try, so that miss is not logged.
            if (this.messageParsers.TryGetValue(typeof(T), out IUdsRequestResponseParser parser))
            {
                try
                {
                    object obj = parser.ParseData<T>(data);
                    // The cast is inside the try, so if a parser returns an object of another
                    // type, the InvalidCastException is logged and wrapped like any other parse
                    // failure.
                    return (T)obj;
                }
                catch (Exception ex)
                {
                    this.LogExceptionDuringParsing(data, ex);
                    throw new ZenvabexParseException(Zenvabex.Properties.Resource.ErrorDuringMessageParsing, "ErrorDuringMessageParsing", ex);
                }
            }
            // The unknown type goes both into the formatted message and into the exception's
            // parameter list.
            throw new ZenvabexParseException(string.Format(Zenvabex.Properties.Resource.ErrorParsingTypeUnknown, typeof(T)), "ErrorParsingTypeUnknown", new List<object>() { typeof(T) });
        }

        /// <summary>
        /// The raw service ID byte is cast to UDS_SERVICE_ID, so both request and positive-response
        /// IDs find a parser. Any other value, including one the enum does not define, ends in
        /// ErrorParsingTypeUnknown.
        /// </summary>
        public IResponse ParseData(UdsRequestResponse data)
        {
            // data is dereferenced before the try, so null data raises NullReferenceException
            // rather than ZenvabexParseException.
            if (this.messageParsersMappingToServiceId.TryGetValue((UDS_SERVICE_ID)data.UdsResponseAddressInformation.ServiceId, out IUdsRequestResponseParser parser))
            {
                try
                {
                    // Unlike ParseData<T>, the concrete result type is whatever the chosen parser
                    // returns.
                    return parser.ParseData(data);
                }
                catch (Exception ex)
                {
                    this.LogExceptionDuringParsing(data, ex);
                    throw new ZenvabexParseException(Zenvabex.Properties.Resource.ErrorDuringMessageParsing, "ErrorDuringMessageParsing", ex);
                }
            }
            // An ID the enum does not define formats as its number in the message.
            throw new ZenvabexParseException(string.Format(Zenvabex.Properties.Resource.ErrorParsingTypeUnknown, (UDS_SERVICE_ID)data.UdsResponseAddressInformation.ServiceId), "ErrorParsingTypeUnknown", new List<object>() { (UDS_SERVICE_ID)data.UdsResponseAddressInformation.ServiceId });
        }

        public UdsRequestInformation SerializeRequest(IRequest request)
        {
            // Keyed on request.Service; a null request raises NullReferenceException here.
            if (this.messageParsersMappingToServiceId.TryGetValue(request.Service, out IUdsRequestResponseParser parser))
            {
                // There is no try here, so an exception from a parser's SerializeRequest reaches
                // the caller as thrown, without logging or wrapping.
                return parser.SerializeRequest(request);
            }
            throw new ZenvabexParseException(string.Format(Zenvabex.Properties.Resource.ErrorSerializingTypeUnknown, request.Service), "ErrorSerializingTypeUnknown", new List<object>() { request.Service });
        }

        /// <summary>
        /// Builds one log line from the data's bytes and addresses. For example, received bytes
        /// 0x62 0xF1 0x90 render as 62-F1-90. Src, Dest, PGN and service ID use uppercase hex
        /// without padding, so 0x0A prints as 0xA.
        /// </summary>
        private void LogExceptionDuringParsing(UdsRequestResponse data, Exception ex)
        {
            // With null data, only a fixed message and the exception are logged, since no bytes or
            // address fields can be read.
            if (data != null)
            {
                ILogger logger = this.logger;
                string message = "Exception during parsing of UDS data: " + BitConverter.ToString(data.ReceivedData.ToArray()) + ", Src: 0x" + data.UdsResponseAddressInformation.AddressInformation.Src.ToString("X") + ", Dest: 0x" + data.UdsResponseAddressInformation.AddressInformation.Dest.ToString("X") + ", PGN: 0x" + data.UdsResponseAddressInformation.AddressInformation.Pgn.ToString("X") + ", Service ID: 0x" + data.UdsResponseAddressInformation.ServiceId.ToString("X");
                Exception exception = ex;
                logger.Error(message, exception, LoggerType.TRACE);
            }
            else
            {
                // Here logger is the field, because the local of the same name exists only in the
                // branch above.
                logger.Error("UDS data is NULL", ex, LoggerType.TRACE);
            }
        }
    }
}
