/*
 * Reasons the programming-preconditions check can report, numbered 0x01 to 0x0C. No value here
 * stands for success, and each names a vehicle or ECU state that blocks programming.
 */
namespace Zenvabex.Uds.RequestInterface.Parser.RequestResponseParser.RoutineControlMsgParser
{
    public enum CheckProgrammingPreConditionsRoutineStatusValue
    {
        MotorSpeedIsNotZero = 0x01,
        ImmobilizerIsNotUnlocked = 0x02,
        GearboxDriveSpeedIsNotZero = 0x03,
        GearboxOutputSpeedIsNotZero = 0x04,
        VehicleSpeedIsNotZero = 0x05,
        ControlActive = 0x06,
        IgnitionOffOnRequiered = 0x07,
        NoProgrammingVoltage = 0x08,
        IgnitionNotActivated = 0x09,
        OnBoardPowerTooLow = 0x0A,
        TemperatureTooHigh = 0x0B,
        TemperatureTooLow = 0x0C
    }
}
