/*
 * Abstract base for connection messages, each naming the peripheral it concerns.
 */
namespace Selviria.IoM.AppFramework.BLE.Connection
{
    internal abstract class Message
    {
        protected Message(IBlePeripheral peripheral)
        {
            Peripheral = peripheral;
        }

        public IBlePeripheral Peripheral { get; }
    }
}
