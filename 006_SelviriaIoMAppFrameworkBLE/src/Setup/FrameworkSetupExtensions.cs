/*
 * Entry point that turns any framework setup into a BLE-capable one.
 */
using Zenvabex.Can.Filters;
using Selviria.IoM.AppFramework.Core.Setup;

using Plugin.BLE.Abstractions.Contracts;

namespace Selviria.IoM.AppFramework.BLE.Setup
{
    public static class FrameworkSetupExtensions
    {
        /// <summary>
        /// Enable BLE support and use <paramref name="bluetoothLeImplementation"/> for real OS interaction.
        /// </summary>
        public static BleFrameworkSetup WithBleSupport(this FrameworkSetup setup, IFilterConfigurationCollection filters, IBluetoothLE? bluetoothLeImplementation = null, bool enableMultiConnections = false)
        {
            // A null setup is rejected before anything is copied or registered.
            if (setup == null)
            {
                throw new ArgumentNullException(nameof(setup));
            }
            // The given setup is copied into a new BleFrameworkSetup, and BLE services are
            // registered on the copy. A null bluetoothLeImplementation falls back to
            // CrossBluetoothLE.Current.
            return new BleFrameworkSetup(setup).SetupBleSupport(filters, bluetoothLeImplementation, enableMultiConnections);
        }
    }
}
