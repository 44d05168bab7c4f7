using System;
using System.Threading.Tasks;
using Zenvabex.API.Uds.DID;
using Zenvabex.API.Uds.RequestInterface;
using Zenvabex.API.Uds.RequestInterface.Responses;

namespace Zenvabex.API.Uds
{
    /// <summary>
    /// Abstract communication from UDS layer. The actual ECU response shall contains the values in the expected range.
    /// </summary>
    public interface IUdsConnection
    {
        /// <summary>
        /// Indicates if we are in core application session or bootloader.
        /// </summary>
        UDS_SESSION? ActiveSession { get; }

		/// <summary>
		/// P2 Default Timeout, is the time to receive a response throug ECU (according to ISO-UDS)
		/// </summary>
		TimeSpan P2Timeout { get; }

        /// <summary>
        /// Procument client wants to control the power management on the ECU, therefore he is extended the P2 to P2Star.
        /// </summary>
        TimeSpan P2TimeoutExtended { get; }

        /// <summary>
        /// Gets the UDS configuration of this connection.
        /// </summary>
        UdsConfig GetUdsConfig();

        /// <summary>
        /// Checks if we are still in process with the ECU.
        /// </summary>
        bool EcuHasChangedTheAddress(byte newAddress);
        
        /// <summary>
        /// SID $28
        /// </summary>
        Task<CommunicationControlResponse> SvcCommunicationControlAsync(byte controlType, byte communicationType);

        /// <summary>
        /// SID $85
        /// </summary>
        Task<ControlDTCSettingResponse> SvcControlDTCSettingAsync(UDS_SVC_DTC_SETTING_TYPE dtcSettingType);
        
        /// <summary>
        /// SID $10
        /// </summary>
        Task<DiagnosticSessionControlResponse> SvcDiagnosticSessionControlAsync(UDS_SESSION udsSession);

        /// <summary>
        /// SID $11
        /// </summary>
        Task<ECUResetResponse> SvcECUResetAsync(bool hardReset);

        /// <summary>
        /// SID $22
        /// </summary>
        Task<ReadDataByIdentifierResponse> SvcReadDataByIdentifierAsync(UInt16 identifier, string uid);

        /// <summary>
        /// SID $22
        /// </summary>
        Task<T> SvcReadDataByIdentifierAsync<T>(UInt16 identifier, string uid) where T : IDiagnosticIdentifier;

        /// <summary>
        /// SID $23
        /// </summary>
        Task<ReadMemoryByAddressResponse> SvcReadMemoryByAddressAsync(UInt32 address, UInt32 size);

        /// <summary>
        /// SID $34
        /// </summary>
        Task<RequestDownloadResponse> SvcRequestDownloadAsync(byte dataFormatIdentifier, byte addressAndLengthFormatIdentifier, byte[] memoryAddress, byte[] memorySize);

        /// <summary>
        /// SID $37
        /// </summary>
        Task<RequestTransferExitResponse> SvcRequestTransferExitAsync();

        /// <summary>
        /// SID $31
        /// </summary>
        Task<RoutineControlResponse> SvcRoutineControlAsync(byte subFunction, UInt16 routineIdentifier, byte[] routineControlOptionRecord);

        /// <summary>
        /// SID $27
        /// </summary>
        /// <param name="secLevel">Security Level as integer. e.g.: 1+</param>
        /// <param name="noRetries">Optimization for easy tests neglecting the retry check. </param>
        Task<SecurityAccessResponse> SvcSecurityAccessAsync(int secLevel, bool noRetries = true);

        /// <summary>
        /// SID $3E
        /// </summary>
        Task<TesterPresentResponse> SvcTesterPresentAsync();

		/// <summary>
		/// SID $3E without response
		/// </summary>
		Task SvcTesterPresentWithoutResponseAsync();

        /// <summary>
        /// SID $36
        /// </summary>
        Task<TransferDataResponse> SvcTransferDataAsync(byte blockSequenceCounter, byte[] transferRequestParameterRecord);

        /// <summary>
        /// SID $2E
        /// </summary>
        Task<WriteDataByIdentifierResponse> SvcWriteDataByIdentifierAsync(IDiagnosticIdentifier data);
    }
}
