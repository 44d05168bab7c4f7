/*
 * UDS service IDs as raw byte values; every response member listed here equals its request value
 * plus 0x40, for example 0x22 gives 0x62.
 */
namespace Zenvabex.API.Uds.RequestInterface
{
    /// <summary>
    /// UDS services request and response IDs (according to ISO 15765-3)
    /// </summary>
    public enum UDS_SERVICE_ID
    {
        DIAGNOSTIC_SESSION_CONTROL = 0x10,
        ECU_RESET = 0x11,
        SECURITY_ACCESS = 0x27,
        COMMUNICATION_CONTROL = 0x28,
        TESTER_PRESENT = 0x3e,
        CONTROL_DTC_SETTING = 0x85,
        /// <summary>
        /// No response member is listed for this request, nor for the 0x2A, 0x3D, 0x14, 0x19 and
        /// 0x2F requests.
        /// </summary>
        RESPONSE_ON_EVENT = 0x86,
        READ_DATA_BY_IDENTIFIER = 0x22,
        READ_MEMORY_BY_ADDRESS = 0x23,
        READ_DATA_BY_PERODIC_IDENTIFIER = 0x2A,
        WRITE_DATA_BY_IDENTIFIER = 0x2E,
        WRITE_MEMORY_BY_ADDRESS = 0x3D,
        CLEAR_DIAGNOSTIC_INFORMATION = 0x14,
        READ_DTC_INFORMATION = 0x19,
        INPUT_OUTPUT_CONTROL_BY_IDENTIFIER = 0x2F,
        ROUTINE_CONTROL = 0x31,
        /// <summary>
        /// 0x31 plus 0x40; the other response members below follow the same offset.
        /// </summary>
        ROUTINE_CONTROL_RESPONSE = 0x71,
        REQUEST_DOWNLOAD = 0x34,
        REQUEST_DOWNLOAD_RESPONSE = 0x74,
        TRANSFER_DATA = 0x36,
        REQUEST_TRANSFER_EXIT = 0x37,
        REQUEST_FILE_TRANSFER = 0x38,
        COMMUNICATION_CONTROL_RESPONSE = 0x68,
        /// <summary>
        /// 0x85 plus 0x40 gives 0xC5.
        /// </summary>
        CONTROL_DTC_SETTING_RESPONSE = 0xC5,
        ECU_RESET_RESPONSE = 0x51,
        DIAGNOSTIC_SESSION_CONTROL_RESPONSE = 0x50,
        READ_DATA_BY_IDENTIFIER_RESPONSE = 0x62,
        READ_MEMORY_BY_ADDRESS_RESPONSE = 0x63,
        /// <summary>
        /// 0x38 plus 0x40 gives 0x78.
        /// </summary>
        REQUEST_FILE_TRANSFER_RESPONSE = 0x78,
        REQUEST_TRANSFER_EXIT_RESPONSE = 0x77,
        SECURITY_ACCESS_RESPONSE = 0x67,
        TESTER_PRESENT_RESPONSE = 0x7E,
        TRANSFER_DATA_RESPONSE = 0x76,
        WRITE_DATA_BY_IDENTIFIER_RESPONSE = 0x6E
    }
}
