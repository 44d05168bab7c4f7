/*
 * Wraps a Plugin.BLE device in a peripheral whose underlying device can be swapped while the
 * wrapper stays the same object. Id, Name and the manufacturer advertisement are always read from
 * the current device, so they follow each swap.
 */
using Selviria.IoM.AppFramework.BLE.Configuration;
using Selviria.IoM.AppFramework.BLE.Hardware.Spec;

using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;

namespace Selviria.IoM.AppFramework.BLE
{
    internal sealed class BlePeripheral : IBlePeripheral
    {
        private IDevice deviceImplementation;

        public BlePeripheral(IDevice device)
        {
            deviceImplementation = device ?? throw new ArgumentNullException(nameof(device));
        }

        public ManufacturerSpecificAdvertisement? ManufacturerAdvertisement
        {
            get
            {
                // Read anew on each access from the current device's advertisement records. The
                // first manufacturer-specific record is parsed, and a device without one gives
                // null.
                AdvertisementRecord? advertisement = deviceImplementation.AdvertisementRecords.FirstOrDefault(p => p.Type == AdType.ManufacturerSpecificData);
                if (advertisement == null)
                {
                    return null;
                }

                return ManufacturerSpecificAdvertisement.Create(advertisement.Data);
            }
        }

        public Guid Id => deviceImplementation.Id;
        public string Name => deviceImplementation.Name;

        IDevice IBlePeripheral.DeviceImplementation
        {
            get => deviceImplementation;
            set => deviceImplementation = value;
        }

        public void UpdateDeviceImplementation(IDevice device)
        {
            deviceImplementation = device;
        }

        internal void RequestConnectionPriority(ConnectionPriority desiredConnectionPriority)
        {
            // High is the fallback: only ConnectionPriority.LOW selects the low interval, and
            // every other value asks the device for the high one.
            ConnectionInterval connectionInterval = ConnectionInterval.High;
            switch (desiredConnectionPriority)
            {
                case ConnectionPriority.LOW:
                    connectionInterval = ConnectionInterval.Low;
                    break;
            }
            // The request goes to whichever device is current at call time; a device swapped in
            // later does not receive it from this method.
            deviceImplementation.UpdateConnectionInterval(connectionInterval);
        }

        public override string ToString()
        {
            return $"{Id} {Name}";
        }
    }
}
