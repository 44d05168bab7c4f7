namespace Selviria.IoM.AppFramework.BLE.Hardware.Spec
{
    using Plugin.BLE.Abstractions;

    /// <summary>
    /// NOTICE: This specification has to be aligned with the firmware for the BLE chip being aware of the device.
    /// </summary>
    internal static class DeviceSpecification
    {

        /// <summary>
        /// Device ID is the whole advertising record.(length, type, index 2-4.
        /// Actually device ID does not tell which hardware, for this reason there must be an advertising record saying "CAN2BT" for example.
        /// In case of Xamarin, which uses Android.Bluetooth.LE.ScanRecord, only payload data will be returned on ScanRecord.Bytes.
        /// ScanRecord.Bytes does NOT return length, type bytes.
        /// </summary>
        public const int DEVICE_ID = 0xFF02;

        /// <summary>
        /// Company ID is advertising record payload data
        /// </summary>
        public const int COMPANY_ID = 0x0144;

        /// <summary>
        /// COMMAND_SERVICE and TRANSFER_SERVICE share one service id and differ only in their
        /// characteristic ids.
        /// </summary>
        internal static readonly BleServiceInfo COMMAND_SERVICE = new BleServiceInfo("COMMANDS", "f18d63ae-cadc-11e3-aacb-1a514932ac01", "f18d67ae-cadc-11e3-aacb-1a514932ac01");
        /// <summary>
        /// The CAN service uses separate characteristics for receive and transmit.
        /// </summary>
        internal static readonly BleServiceInfo CAN_SERVICE = new BleServiceInfo("CANBUS", "0AF10FED-6377-4D41-A6E0-A1E6B3799400", "0AF10FED-6377-4D41-A6E0-A1E6B3799401", "0AF10FED-6377-4D41-A6E0-A1E6B3799402");
        internal static readonly BleServiceInfo TRANSFER_SERVICE = new BleServiceInfo("TRANSFER", "f18d63ae-cadc-11e3-aacb-1a514932ac01", "f18d68ae-cadc-11e3-aacb-1a514932ac01");

    }
}
