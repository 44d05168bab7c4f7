/*
 * Takes a snapshot of a scanned BLE peripheral's id, name and manufacturer advertisement, and
 * derives a coupling flag from that advertisement.
 */
using System;
using Selviria.IoM.AppFramework.BLE.Hardware.Spec;
using Selviria.IoM.AppFramework.BLE;

namespace SpreaderToolbox.Models.Intern
{
    public class BleDevice
    {
        public BleDevice(IBlePeripheral peripheral)
        {
            Id = peripheral.Id;
            Name = peripheral.Name;
            Advertisement = peripheral.ManufacturerAdvertisement;
        }

        public Guid Id { get; }

        public string Name { get; }

        public ManufacturerSpecificAdvertisement? Advertisement { get; }

        /// <summary>
        /// True when there is no advertisement. Otherwise true unless Coupling, cast to int, equals
        /// -1.
        /// </summary>
        public bool HasCouplingFlag
        {
            get
            {
                var advertisement = Advertisement;
                if (!advertisement.HasValue)
                {
                    return true;
                }
                return (int)advertisement.Value.Coupling != -1;
            }
        }
    }
}
