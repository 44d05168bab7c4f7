using System;

namespace Selviria.IoM.AppFramework.BLE.Precondition.Bluetooth
{
    /// <summary>
    /// Provides data for the <see cref="IBluetoothAvailabilityService.StatusChanged"/> event.
    /// </summary>
    public class BluetoothAvailabilityChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Both values are stored as given. The service only creates these when the old and new
        /// values differ.
        /// </summary>
        public BluetoothAvailabilityChangedEventArgs(BluetoothAvailability oldAvailability, BluetoothAvailability newAvailability)
        {
            this.OldAvailability = oldAvailability;
            this.NewAvailability = newAvailability;
        }

        /// <summary>
        /// The previous availability value (before <see cref="IBluetoothAvailabilityService.StatusChanged"/> was raised).
        /// </summary>
        public BluetoothAvailability OldAvailability { get; }
        /// <summary>
        /// The current availability value (after <see cref="IBluetoothAvailabilityService.StatusChanged"/> was raised).
        /// </summary>
        public BluetoothAvailability NewAvailability { get; }

        public override string ToString()
        {
            // Renders a transition for logs, for example "DISABLED → ENABLED".
            return $"{OldAvailability} → {NewAvailability}";
        }
    }
}
