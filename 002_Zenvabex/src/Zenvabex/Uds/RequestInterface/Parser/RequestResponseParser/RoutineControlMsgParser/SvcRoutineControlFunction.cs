/*
 * Routine identifiers for routine control. The values are 16-bit, run from 0x202 up to 0xFF01, and
 * are not contiguous.
 */
namespace Zenvabex.Uds.RequestInterface.Parser.RequestResponseParser.RoutineControlMsgParser
{
    public enum SvcRoutineControlFunction
    {
        CheckMemory = 0x202,
        CheckProgrammingPreConditions = 0x203,
        EraseMemory = 0xFF00,
        CheckProgrammingDependencies = 0xFF01,
        SaveRoutine = 0x400
    }
}
