/*
 * Status codes of the check-memory routine. Zero is success, and each value from 0x01 to 0x04
 * names a failure.
 */
namespace Zenvabex.Uds.RequestInterface.Parser.RequestResponseParser.RoutineControlMsgParser
{
    public enum CheckMemoryRoutineStatusValue
    {
        Success = 0x00,
        MemoryAddressNotAvailableInECU = 0x01,
        BlockCrcInvalid = 0x02,
        SizeNotCorrect = 0x03,
        HeaderCrcInvalid = 0x04
    }
}
