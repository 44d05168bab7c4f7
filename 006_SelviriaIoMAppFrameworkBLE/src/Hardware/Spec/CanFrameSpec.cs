/*
 * Byte constants for the BLE CAN frame: start marks for 29-bit or 11-bit identifiers and the field
 * lengths.
 */
namespace Selviria.IoM.AppFramework.BLE.Hardware.Spec;

internal static class CanFrameSpec
{
    public static class BleCanFrame
    {
        public const byte STARTMARK_29BIT = (byte) 'T';
        public const byte STARTMARK_11BIT = (byte) 't';
    }

    public const byte LENGTH_IDENTIFIER_29BIT = 4;
    public const byte LENGTH_IDENTIFIER_11BIT = 2;
    public const byte LENGTH_DATALENGTHCODE = 1;
}
