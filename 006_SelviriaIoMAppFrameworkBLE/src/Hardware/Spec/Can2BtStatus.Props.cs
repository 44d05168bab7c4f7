/*
 * Observable status properties for the adapter. Each setter goes through SetProperty from the
 * ObservableObject base declared in the other part of this class, so PropertyChanged fires only
 * when the new value differs from the stored one. Setters are internal, so only code in this
 * assembly can change the status.
 */
using Selviria.IoM.AppFramework.BLE.Hardware.Driver;

using System;

namespace Selviria.IoM.AppFramework.BLE.Hardware.Spec
{
    partial class Can2BtStatus
    {
        public double ActualConnectionInterval
        {
            get => actualConnectionInterval;
            internal set => SetProperty(ref actualConnectionInterval, value);
        }
        public byte ActualSlaveLatency
        {
            get => actualSlaveLatency;
            internal set => SetProperty(ref actualSlaveLatency, value);
        }
        public sbyte AdapterRawRssi
        {
            get => adapterRawRssi;
            internal set => SetProperty(ref adapterRawRssi, value);
        }
        public bool CanBusNotReachable
        {
            get => canBusNotReachable;
            internal set => SetProperty(ref canBusNotReachable, value);
        }
        public bool FiFoBufferOverFlow
        {
            get => fiFoBufferOverFlow;
            internal set => SetProperty(ref fiFoBufferOverFlow, value);
        }
        public double FirmwareVersionBle
        {
            get => firmwareVersionBle;
            internal set => SetProperty(ref firmwareVersionBle, value);
        }
        public double FirmwareVersionStm
        {
            get => firmwareVersionStm;
            internal set => SetProperty(ref firmwareVersionStm, value);
        }
        /// <summary>
        /// Read by IsUpToDate to judge freshness. Until the first set it stays at
        /// default(DateTimeOffset), the minimum value, so a freshly created status reports as not
        /// up to date.
        /// </summary>
        public DateTimeOffset LastUpdate
        {
            get => lastUpdate;
            internal set => SetProperty(ref lastUpdate, value);
        }

        /// <summary>
        /// Unlike the other fields, this one starts at double.MaxValue rather than zero, and keeps
        /// that value until the first update sets it.
        /// </summary>
        private double actualConnectionInterval = double.MaxValue;
        private byte actualSlaveLatency;
        /// <summary>
        /// Starts at sbyte.MinValue (-128), the lowest value an sbyte can hold, until a status
        /// update sets the RSSI.
        /// </summary>
        private sbyte adapterRawRssi = sbyte.MinValue;
        private bool canBusNotReachable;
        private bool fiFoBufferOverFlow;
        private double firmwareVersionBle;
        private double firmwareVersionStm;
        private DateTimeOffset lastUpdate;
    }
}
