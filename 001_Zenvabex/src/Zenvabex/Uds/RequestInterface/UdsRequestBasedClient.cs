/*
 * Sends UDS requests by serializing each IRequest with the injected parser and handing the result
 * to the injected transport. FireAndForgetAsync stops after sending, while SendRequestAsync awaits
 * the reply, turns any nonzero negative response code into a ZenvabexUdsClientNrcException, and
 * parses only replies whose code is 0x00. For a ReadDataByIdentifier request, the requested UID is
 * copied onto the parsed response's diagnostic data. The generic overload runs the same path and
 * casts the result to the caller's type. Both collaborators are set once in the constructor and
 * shared by every call.
 */
using Zenvabex.API.Uds.RequestInterface;
using Zenvabex.API.Uds.RequestInterface.Requests;
using Zenvabex.API.Uds.RequestInterface.Responses;
using Zenvabex.API.Uds.Transport;
using Zenvabex.Exceptions.Uds;
using Zenvabex.Properties;
using System.Threading.Tasks;

namespace Zenvabex.Uds.RequestInterface
{
    /// <summary>
    /// The UDS Request Based Client is a client based with high level UDS services.
    /// </summary>
    public class UdsRequestBasedClient : IUdsRequestBasedClient
    {
        /// <summary>
        /// UDS request response parser
        /// </summary>
        private IUdsRequestResponseParser udsRequestResponseParser;

        /// <summary>
        /// UDS Transport implementation.
        /// </summary>
        private API.Uds.Transport.IUdsTransport udsTransport;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="udsTransport">UDS transport used to send the requests.</param>
        /// <param name="udsRequestResponseParser">Parser that serializes requests and parses responses.</param>
        public UdsRequestBasedClient(API.Uds.Transport.IUdsTransport udsTransport, IUdsRequestResponseParser udsRequestResponseParser)
        {
            // Stored as given; nothing here checks for null, so a null transport or parser shows
            // up only when a send method first uses it.
            this.udsTransport = udsTransport;
            this.udsRequestResponseParser = udsRequestResponseParser;
        }


        /// <summary>
        /// Sends a request asynchronously to the target without waiting for a response.
        /// </summary>
        /// <param name="request">The request to send.</param>
        /// <returns>Task</returns>
        /// <param name="msgProcessingDelay">Message Processing delay. It ensures ECU does not become available before completing all internal processing.</param>
        public async Task FireAndForgetAsync(IRequest request, bool msgProcessingDelay = true)
        {
            // Both send paths encode the request through the same parser, so a request is
            // serialized the same way whether or not a reply is awaited.
            UdsRequestInformation udsRequestInformation = this.udsRequestResponseParser.SerializeRequest(request);

            // The delay flag goes to the transport unchanged. No reply is read here, so no
            // negative response code is checked and the parser's ParseData is never called on this
            // path.
            await this.udsTransport.FireAndForgetAsync(udsRequestInformation, msgProcessingDelay).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Sends the request asynchronous.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>The parsed response.</returns>
        /// <exception cref="ZenvabexUdsClientNrcException">Thrown if a UDS request returns NRC different than 0.</exception>        
        public async Task<IResponse> SendRequestAsync(IRequest request)
        {
            // If serialization throws, the exception surfaces before anything is handed to the
            // transport.
            UdsRequestInformation udsRequestInformation = this.udsRequestResponseParser.SerializeRequest(request);

            // The returned object carries both the raw reply and its Nrc value, which CheckNrc
            // inspects before anything else reads it.
            UdsRequestResponse udsRequestResponse = await this.udsTransport.RequestDataAsync(udsRequestInformation).ConfigureAwait(continueOnCapturedContext: false);

            // The NRC is checked before parsing, so a negative reply never reaches the parser and
            // always surfaces as ZenvabexUdsClientNrcException.
            this.CheckNrc(udsRequestResponse);

            // This line runs only after CheckNrc has returned, and that happens only for code
            // 0x00, so the parser sees positive replies only.
            IResponse response = this.udsRequestResponseParser.ParseData(udsRequestResponse);

            // The is test also matches subclasses of ReadDataByIdentifier. The next line needs the
            // parser to return a ReadDataByIdentifierResponse with a non-null DiagnosticData for
            // such a request; otherwise the cast or the property access throws. Copying the UID
            // ties the returned data to the identifier that was asked for.
            if (request is ReadDataByIdentifier)
            {
                ((ReadDataByIdentifierResponse)response).DiagnosticData.Uid = ((ReadDataByIdentifier)request).UID;
            }

            // Responses to other request types are returned exactly as the parser produced them,
            // typed only as IResponse.
            return response;
        }

        /// <summary>
        /// Sends a request asynchronously to the target.
        /// </summary>
        /// <typeparam name="T">Response type</typeparam>
        /// <param name="request">The request to send.</param>
        /// <returns>Task with the response as a result of the subscribed UID</returns>
        /// <exception cref="ZenvabexUdsClientNrcException">Thrown if a UDS request returns NRC different than 0.</exception>
        public async Task<T> SendRequestAsync<T>(IRequest request) where T : IResponse
        {
            // Delegates to the non-generic overload, so NRC exceptions and the UID copy behave the
            // same. If the parsed response is not actually a T, the cast throws
            // InvalidCastException at runtime. For example, asking for
            // ReadDataByIdentifierResponse with a ReadDataByIdentifier request returns the typed
            // response with Uid already set.
            return (T)(object)await this.SendRequestAsync(request).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Check if NRC is received.
        /// </summary>
        /// <param name="udsRequestResponse">The parsed response received from a request.</param>
        /// <exception cref="ZenvabexUdsClientNrcException">Thrown if the NRC was something different to 0.</exception>
        private void CheckNrc(UdsRequestResponse udsRequestResponse)
        {
            // Maps the reply's code to an exception; only 0x00 returns normally. Each listed code
            // throws with a localized resource message, the resource key's name and the raw code,
            // so callers can tell codes apart without parsing the message text.
            switch (udsRequestResponse.Nrc)
            {
                // Codes 0x10 to 0x14 form one contiguous run; each has its own resource entry.
                case 0x10:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcGeneralReject, nameof(Resource.NrcGeneralReject), udsRequestResponse.Nrc);
                case 0x11:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcServiceNotSupported, nameof(Resource.NrcServiceNotSupported), udsRequestResponse.Nrc);
                case 0x12:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcSubFunctionNotSupported, nameof(Resource.NrcSubFunctionNotSupported), udsRequestResponse.Nrc);
                case 0x13:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcIncorrectMessageLengthOrInvalidFormat, nameof(Resource.NrcIncorrectMessageLengthOrInvalidFormat), udsRequestResponse.Nrc);
                case 0x14:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcResponseTooLong, nameof(Resource.NrcResponseTooLong), udsRequestResponse.Nrc);
                // This code throws like every other one. Nothing here retries, so any resend is up
                // to the caller.
                case 0x21:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcBusyRepeatRequest, nameof(Resource.NrcBusyRepeatRequest), udsRequestResponse.Nrc);
                case 0x22:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcConditionsNotCorrect, nameof(Resource.NrcConditionsNotCorrect), udsRequestResponse.Nrc);
                // 0x23 has no case between 0x22 and 0x24, so a reply with that code reaches the
                // default branch.
                case 0x24:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcRequestSequenceError, nameof(Resource.NrcRequestSequenceError), udsRequestResponse.Nrc);
                case 0x25:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcNoResponseFromSubnetComponent, nameof(Resource.NrcNoResponseFromSubnetComponent), udsRequestResponse.Nrc);
                case 0x26:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcFailurePreventsExecutionOfRequestedAction, nameof(Resource.NrcFailurePreventsExecutionOfRequestedAction), udsRequestResponse.Nrc);
                // 0x32 is not listed between 0x31 and 0x33, so it also falls through to the
                // default branch.
                case 0x31:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcRequestOutOfRange, nameof(Resource.NrcRequestOutOfRange), udsRequestResponse.Nrc);
                case 0x33:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcSecurityAccessDenied, nameof(Resource.NrcSecurityAccessDenied), udsRequestResponse.Nrc);
                case 0x34:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcAuthenticationRequired, nameof(Resource.NrcAuthenticationRequired), udsRequestResponse.Nrc);
                case 0x35:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcInvalidKey, nameof(Resource.NrcInvalidKey), udsRequestResponse.Nrc);
                case 0x36:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcExceededNumberOfAttempts, nameof(Resource.NrcExceededNumberOfAttempts), udsRequestResponse.Nrc);
                case 0x37:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcRequiredTimeDelayNotExpired, nameof(Resource.NrcRequiredTimeDelayNotExpired), udsRequestResponse.Nrc);
                case 0x38:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcSecureDataTransmissionRequired, nameof(Resource.NrcSecureDataTransmissionRequired), udsRequestResponse.Nrc);
                case 0x39:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcSecureDataTransmissionNotAllowed, nameof(Resource.NrcSecureDataTransmissionNotAllowed), udsRequestResponse.Nrc);
                case 0x3A:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcSecureDataVerificationFailed, nameof(Resource.NrcSecureDataVerificationFailed), udsRequestResponse.Nrc);
                // Every code from 0x50 through 0x5D has its own case, each with its own resource
                // key.
                case 0x50:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcCertificateVerificationFailedInvalidTimePeriod, nameof(Resource.NrcCertificateVerificationFailedInvalidTimePeriod), udsRequestResponse.Nrc);
                case 0x51:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcCertificateVerificationFailedInvalidSignature, nameof(Resource.NrcCertificateVerificationFailedInvalidSignature), udsRequestResponse.Nrc);
                case 0x52:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcCertificateVerificationFailedInvalidChainOfTrust, nameof(Resource.NrcCertificateVerificationFailedInvalidChainOfTrust), udsRequestResponse.Nrc);
                case 0x53:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcCertificateVerificationFailedInvalidType, nameof(Resource.NrcCertificateVerificationFailedInvalidType), udsRequestResponse.Nrc);
                case 0x54:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcCertificateVerificationFailedInvalidFormat, nameof(Resource.NrcCertificateVerificationFailedInvalidFormat), udsRequestResponse.Nrc);
                case 0x55:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcCertificateVerificationFailedInvalidContent, nameof(Resource.NrcCertificateVerificationFailedInvalidContent), udsRequestResponse.Nrc);
                case 0x56:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcCertificateVerificationFailedInvalidScope, nameof(Resource.NrcCertificateVerificationFailedInvalidScope), udsRequestResponse.Nrc);
                case 0x57:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcCertificateVerificationFailedInvalidCertificate, nameof(Resource.NrcCertificateVerificationFailedInvalidCertificate), udsRequestResponse.Nrc);
                case 0x58:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcOwnershipVerificationFailed, nameof(Resource.NrcOwnershipVerificationFailed), udsRequestResponse.Nrc);
                case 0x59:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcChallengeCalculationFailed, nameof(Resource.NrcChallengeCalculationFailed), udsRequestResponse.Nrc);
                case 0x5A:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcSettingAccessRightsFailed, nameof(Resource.NrcSettingAccessRightsFailed), udsRequestResponse.Nrc);
                case 0x5B:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcSessionKeyCreationDerivationFailed, nameof(Resource.NrcSessionKeyCreationDerivationFailed), udsRequestResponse.Nrc);
                case 0x5C:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcConfigurationDataUsageFailed, nameof(Resource.NrcConfigurationDataUsageFailed), udsRequestResponse.Nrc);
                case 0x5D:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcDeAuthenticationFailed, nameof(Resource.NrcDeAuthenticationFailed), udsRequestResponse.Nrc);
                // 0x70 to 0x73 are listed consecutively; 0x74 through 0x7D are not, and they go to
                // the default branch.
                case 0x70:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcUploadDownloadNotAccepted, nameof(Resource.NrcUploadDownloadNotAccepted), udsRequestResponse.Nrc);
                case 0x71:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcTransferDataSuspended, nameof(Resource.NrcTransferDataSuspended), udsRequestResponse.Nrc);
                case 0x72:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcGeneralProgrammingFailure, nameof(Resource.NrcGeneralProgrammingFailure), udsRequestResponse.Nrc);
                case 0x73:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcWrongBlockSequenceCounter, nameof(Resource.NrcWrongBlockSequenceCounter), udsRequestResponse.Nrc);
                // 0x7E and 0x7F get separate messages that name the active diagnostic session,
                // unlike 0x12 and 0x11 above.
                case 0x7E:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcSubFunctionNotSupportedInActiveDiagnosticSession, nameof(Resource.NrcSubFunctionNotSupportedInActiveDiagnosticSession), udsRequestResponse.Nrc);
                case 0x7F:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcServiceNotSupportedInActiveDiagnosticSession, nameof(Resource.NrcServiceNotSupportedInActiveDiagnosticSession), udsRequestResponse.Nrc);
                // Codes from 0x81 through 0x94 are listed, except 0x8E, which has no case and
                // takes the default branch.
                case 0x81:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcRpmTooHigh, nameof(Resource.NrcRpmTooHigh), udsRequestResponse.Nrc);
                case 0x82:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcRpmTooLow, nameof(Resource.NrcRpmTooLow), udsRequestResponse.Nrc);
                case 0x83:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcEngineIsRunning, nameof(Resource.NrcEngineIsRunning), udsRequestResponse.Nrc);
                case 0x84:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcEngineIsNotRunning, nameof(Resource.NrcEngineIsNotRunning), udsRequestResponse.Nrc);
                case 0x85:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcEngineRunTimeTooLow, nameof(Resource.NrcEngineRunTimeTooLow), udsRequestResponse.Nrc);
                case 0x86:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcTemperatureTooHigh, nameof(Resource.NrcTemperatureTooHigh), udsRequestResponse.Nrc);
                case 0x87:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcTemperatureTooLow, nameof(Resource.NrcTemperatureTooLow), udsRequestResponse.Nrc);
                case 0x88:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcVehicleSpeedTooHigh, nameof(Resource.NrcVehicleSpeedTooHigh), udsRequestResponse.Nrc);
                case 0x89:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcVehicleSpeedTooLow, nameof(Resource.NrcVehicleSpeedTooLow), udsRequestResponse.Nrc);
                case 0x8A:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcThrottlePedalTooHigh, nameof(Resource.NrcThrottlePedalTooHigh), udsRequestResponse.Nrc);
                case 0x8B:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcThrottlePedalTooLow, nameof(Resource.NrcThrottlePedalTooLow), udsRequestResponse.Nrc);
                case 0x8C:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcTransmissionRangeNotInNeutral, nameof(Resource.NrcTransmissionRangeNotInNeutral), udsRequestResponse.Nrc);
                case 0x8D:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcTransmisionRangeNotInGear, nameof(Resource.NrcTransmisionRangeNotInGear), udsRequestResponse.Nrc);
                // The run skips from 0x8D to 0x8F here; this is where 0x8E would fall in order.
                case 0x8F:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcBrakeSwitchNotClosed, nameof(Resource.NrcBrakeSwitchNotClosed), udsRequestResponse.Nrc);
                case 0x90:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcShifterLeverNotInPark, nameof(Resource.NrcShifterLeverNotInPark), udsRequestResponse.Nrc);
                case 0x91:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcTorqueConverterClutchLocked, nameof(Resource.NrcTorqueConverterClutchLocked), udsRequestResponse.Nrc);
                case 0x92:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcVoltageTooHigh, nameof(Resource.NrcVoltageTooHigh), udsRequestResponse.Nrc);
                case 0x93:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcVoltageTooLow, nameof(Resource.NrcVoltageTooLow), udsRequestResponse.Nrc);
                // 0x94 is the highest code with its own case; any larger nonzero code goes to the
                // default branch.
                case 0x94:
                    throw new ZenvabexUdsClientNrcException(Resource.NrcResourceTemporarilyNotAvailable, nameof(Resource.NrcResourceTemporarilyNotAvailable), udsRequestResponse.Nrc);
                // Catches every nonzero code without a case above, so no negative reply ever slips
                // through to the parser.
                default:
                    // Unlike the named cases, this one passes a format argument, which is the code
                    // as uppercase hex with at least two digits. For example, 0x9A becomes "9A",
                    // and 0x05 becomes "05".
                    throw new ZenvabexUdsClientNrcException(Resource.NrcUnknown, nameof(Resource.NrcUnknown), udsRequestResponse.Nrc, new System.Collections.Generic.List<object>() { udsRequestResponse.Nrc.ToString("X2") });
                // Switch sections are matched by value regardless of their order, so putting this
                // case after default does not stop 0x00 from matching it.
                case 0x00:
                    // Returning lets SendRequestAsync go on to parse the reply; every other code
                    // has already thrown.
                    return;
            }
        }
    }
}
