/*
 * Tracks the latest adapter status as an observable object. The constructor hands the new instance
 * to an observer through ObserveFor. IsUpToDate treats the status as current while less than two
 * repetition intervals have passed since LastUpdate.
 */
using Selviria.IoM.AppFramework.BLE.Hardware.Driver;
using CommunityToolkit.Mvvm.ComponentModel;

using System;

namespace Selviria.IoM.AppFramework.BLE.Hardware.Spec
{
    internal sealed partial class Can2BtStatus : ObservableObject, ICan2BtStatus
    {
        /// <summary>
        /// Flag to indicate if this status is still valid, i.e. if having received data recently.
        /// </summary>
        public bool IsUpToDate()
        {
            // With REPETITION_INTERVAL at three seconds, a status last updated at time T counts as
            // up to date until just before T plus six seconds, so one missed update is tolerated.
            return DateTimeOffset.Now < LastUpdate + REPETITION_INTERVAL * 2;
        }

        public override string ToString()
        {
            var connectedCanBus = CanBusNotReachable ? "not reachable" : "reachable";
            var fifoBuffer = FiFoBufferOverFlow ? "fifo overflow" : "no fifo overflow";

            return $"Updated {LastUpdate}, RSSI {AdapterRawRssi}, Connection interval {ActualConnectionInterval}, " +
                $"firmware ble {FirmwareVersionBle} stm {FirmwareVersionStm}, " +
                $"CAN BUS {connectedCanBus}, {fifoBuffer}, Slave latency {ActualSlaveLatency}";
        }

        /// <summary>
        /// Registration runs inside the constructor, so the observer receives the instance before
        /// construction finishes. A null observer throws NullReferenceException here.
        /// </summary>
        public Can2BtStatus(ICan2BtStatusObserver observer)
        {
            observer.ObserveFor(this);
        }

        public static readonly TimeSpan REPETITION_INTERVAL = TimeSpan.FromSeconds(3);
    }
}
