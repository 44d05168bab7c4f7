/*
 * Holds J1939 transport settings whose two packet counts raise change notifications and start at
 * 255.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;

namespace Selviria.IoM.AppFramework.BLE.Configuration
{
    internal sealed class J1939ConfigurationSection : ObservableObject, IJ1939ConfigurationSection
    {
        /// <summary>
        /// Writes the fields directly, so these defaults of 255, the byte maximum, raise no change
        /// notification.
        /// </summary>
        public J1939ConfigurationSection()
        {
            acceptedPacketCountPerCts = 255;
            maxPacketCountPerCts = 255;
        }

        private byte acceptedPacketCountPerCts;
        /// <inheritdoc/>
        public byte AcceptedPacketCountPerCts
        {
            get => acceptedPacketCountPerCts;
            set => SetProperty(ref acceptedPacketCountPerCts, value);
        }

        private byte maxPacketCountPerCts;
        /// <inheritdoc/>
        public byte MaxPacketCountPerCts
        {
            get => maxPacketCountPerCts;
            set => SetProperty(ref maxPacketCountPerCts, value);
        }

        /// <inheritdoc/>
        public Boolean ArbitraryAddressCapable { get; set; }
    }
}
