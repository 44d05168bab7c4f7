/*
 * Status codes of the erase-memory routine. The values jump from 0x02 to 0x80 and then 0xFF, so
 * they do not form a contiguous range.
 */
namespace Zenvabex.Uds.RequestInterface.Parser.RequestResponseParser.RoutineControlMsgParser
{
    public enum EraseMemoryRoutineStatusValue
    {
        Success = 0x00,
        WrongFlashMemoryTable = 0x01,
        AddressRangeNotExistingOrWrong = 0x02,
        MemoryAreaSuccessfulErasedButRomCheckFailes = 0x80,
        MemoryBlockDeasNotExists = 0xFF
    }
}
