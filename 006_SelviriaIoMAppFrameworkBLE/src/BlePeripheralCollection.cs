/*
 * Keeps one peripheral wrapper per device id, so repeated sightings of the same device reuse one
 * object. The first sighting creates the wrapper and requests the configured connection priority;
 * later sightings only swap in the newer device.
 */
using System.Collections.Concurrent;

using Selviria.IoM.AppFramework.BLE.Configuration;
using Selviria.IoM.AppFramework.Core.Configuration;

using Plugin.BLE.Abstractions.Contracts;

namespace Selviria.IoM.AppFramework.BLE
{
    internal sealed class BlePeripheralCollection : IBlePeripheralCollection
    {
        private readonly IBleConfigurationSection configuration;
        private readonly ConcurrentDictionary<Guid, BlePeripheral> knownDevices = new();

        public BlePeripheralCollection(IConfigurationCollection configuration)
        {
            this.configuration = configuration.GetSection<IBleConfigurationSection>();
        }

        public void Clear()
        {
            // After clearing, the next Wrap for any id creates a fresh wrapper and requests the
            // connection priority again.
            knownDevices.Clear();
        }

        public IBlePeripheral Wrap(IDevice device)
        {
            // The device is passed as the factory argument, so neither delegate captures it. The
            // update path returns the existing wrapper, so callers holding it see the new device.
            return knownDevices.AddOrUpdate(device.Id, (_, d) => CreatePeripheral(d), (_, p, d) => UpdatePeripheral(p, d), device);
        }

        private static BlePeripheral UpdatePeripheral(BlePeripheral peripheral, IDevice device)
        {
            peripheral.UpdateDeviceImplementation(device);
            return peripheral;
        }

        private BlePeripheral CreatePeripheral(IDevice device)
        {
            BlePeripheral peripheral = new(device);
            peripheral.RequestConnectionPriority(configuration.PeripheralConnectionPriority);
            return peripheral;
        }
    }
}
