/*
 * Status codes of the programming-dependencies check. Zero is success, 0x01 is a general failure,
 * and 0x02 to 0x04 name specific causes.
 */
namespace Zenvabex.Uds.RequestInterface.Parser.RequestResponseParser.RoutineControlMsgParser
{
    public enum CheckProgrammingDependenciesRoutineStatusValue
    {
        Success = 0x00,
        Failed = 0x01,
        SoftwareAndHardwareNotCompatible = 0x02,
        WrongSoftwareOrSoftwareCombination = 0x03,
        OneOrMoreBlocksAreIncorrectlyOrNotProgrammed = 0x04,
    }
}
