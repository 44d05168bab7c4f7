/*
 * Byte lengths of a CAN frame's identifier, 29-bit or 11-bit, and of its data length code.
 */
namespace Selviria.IoM.AppFramework.BLE.CAN;
internal static class CanFrameSpec
{
    public  const  byte LENGTH_IDENTIFIER_29BIT  = 4;
    public  const  byte LENGTH_IDENTIFIER_11BIT  = 2;
    public  const  byte LENGTH_DATALENGTHCODE   = 1;
}
