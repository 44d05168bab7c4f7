/*
 * Tracks Bluetooth availability by mapping the plugin's BluetoothState onto BluetoothAvailability
 * and recomputing it on each StateChanged event of the injected IBluetoothLE. The mapped value is
 * kept in a field, and StatusChanged is raised with the old and new value only when a
 * recomputation yields a different value. The first value is computed in the constructor, before
 * any caller can subscribe, so that assignment reaches no StatusChanged handler. Dispose detaches
 * from StateChanged, after which the status no longer updates.
 */
using Selviria.IoM.AppFramework.BLE.Hardware.Spec;
using Selviria.IoM.AppFramework.Core;
using Microsoft.Extensions.Logging;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.Exceptions;
using System;

namespace Selviria.IoM.AppFramework.BLE.Precondition.Bluetooth
{
    /// <summary>
    /// Implements the <see cref="IBluetoothAvailabilityService"/>.
    /// </summary>
    internal sealed class BluetoothAvailabilityService : SafeDisposable, IBluetoothAvailabilityService
    {
        private readonly IBluetoothLE bluetoothLe;
        private readonly ILogger logger;

        /// <summary>
        /// The last mapped status; it is written only through the Status setter.
        /// </summary>
        private BluetoothAvailability availability;

        /// <summary>
        /// Creates a new <see cref="BluetoothAvailabilityService"/> instance using the current implementation of <see cref="IBluetoothLE"/>.
        /// </summary>
        public BluetoothAvailabilityService(IBluetoothLE bluetoothLe, ILoggerFactory loggerFactory)
        {
            this.bluetoothLe = bluetoothLe;
            logger = loggerFactory.CreateLogger("BLE");

            bluetoothLe.StateChanged += OnBleStateChanged;

            UpdateStatus();
        }

        public event EventHandler<BluetoothAvailabilityChangedEventArgs> StatusChanged;

        public BluetoothAvailability Status
        {
            get => availability;
            private set
            {
                // Plugin events that map to the same value, such as TurningOff followed by Off
                // (both DISABLED), are swallowed here, so subscribers see a single change.
                if (value == availability)
                {
                    return;
                }

                // The old value is captured before the field is overwritten so the event args can
                // report the transition.
                var oldAvailability = availability;
                availability = value;

                StatusChanged?.Invoke(this, new BluetoothAvailabilityChangedEventArgs(oldAvailability, value));
            }
        }

        public bool IsInitializing => Status == BluetoothAvailability.UNKNOWN;

        /// <summary>
        /// UNKNOWN and DISABLED both count as authorized and available, and only ENABLED counts as
        /// enabled; for DISABLED, IsAuthorized and IsAvailable are true and IsEnabled is false.
        /// </summary>
        public bool IsAuthorized => Status != BluetoothAvailability.UNAUTHORIZED && Status != BluetoothAvailability.UNAVAILABLE;
        public bool IsAvailable => Status != BluetoothAvailability.UNAVAILABLE;
        public bool IsEnabled => Status == BluetoothAvailability.ENABLED;

        protected override void Dispose(bool disposing)
        {
            this.bluetoothLe.StateChanged -= OnBleStateChanged;
        }

        private void OnBleStateChanged(object sender, Plugin.BLE.Abstractions.EventArgs.BluetoothStateChangedArgs e)
        {
            UpdateStatus();
        }

        private void UpdateStatus()
        {
            Status = GetStatus();
        }

        private BluetoothAvailability GetStatus()
        {
            //
            // Implementation based on documentation:
            // https://developer.android.com/reference/android/bluetooth/BluetoothAdapter#getState()
            // https://docs.microsoft.com/en-us/uwp/api/windows.devices.radios.radio

            switch (bluetoothLe.State)
            {
                case BluetoothState.Unknown:
                    return BluetoothAvailability.UNKNOWN;
                case BluetoothState.Unavailable:
                    return BluetoothAvailability.UNAVAILABLE;
                case BluetoothState.Unauthorized:
                    return BluetoothAvailability.UNAUTHORIZED;
                // Transitional states are folded in: TurningOn and TurningOff count as DISABLED, so
                // only a radio that is on counts as ENABLED.
                case BluetoothState.On:
                    return BluetoothAvailability.ENABLED;
                case BluetoothState.TurningOn:
                case BluetoothState.TurningOff:
                case BluetoothState.Off:
                    return BluetoothAvailability.DISABLED;
                default:
                    // States not listed above fall back to UNKNOWN, which makes IsInitializing
                    // true, after a warning is logged.
                    this.logger.LogWarning($"Unhandled Bluetooth State {bluetoothLe.State}. Will infer {BluetoothAvailability.UNKNOWN}");
                    return BluetoothAvailability.UNKNOWN;
            }
        }
    }
}
