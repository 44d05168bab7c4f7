/*
 * Holds a named BLE service ID together with its receive and transmit characteristic IDs. Every
 * constructor overload chains down to the four-Guid constructor. The three-argument forms reuse
 * one characteristic ID for both directions.
 */
using System;

namespace Selviria.IoM.AppFramework.BLE.Hardware.Spec
{
    internal readonly struct BleServiceInfo
    {
        public string Name { get; }
        public Guid ServiceId { get; }
        public Guid ReceiveCharacteristicId { get; }
        public Guid TransmitCharacteristicId { get; }

        /// <summary>
        /// Guid.Parse throws FormatException on malformed text, so a bad ID string fails when the
        /// value is built, not later when it is used.
        /// </summary>
        public BleServiceInfo(string name, string serviceId, string receiveAndTransmitCharacteristicId)
            :this(name, Guid.Parse(serviceId), Guid.Parse(receiveAndTransmitCharacteristicId))
        {

        }

        /// <summary>
        /// Both ReceiveCharacteristicId and TransmitCharacteristicId get the same ID, for a service
        /// that uses one characteristic in both directions.
        /// </summary>
        public BleServiceInfo(string name, Guid serviceId, Guid receiveAndTransmitCharacteristicId)
            : this(name, serviceId, receiveAndTransmitCharacteristicId, receiveAndTransmitCharacteristicId)
        {

        }

        public BleServiceInfo(string name, string serviceId, string receiveCharacteristicId, string transmitCharacteristicId)
            : this(name, Guid.Parse(serviceId), Guid.Parse(receiveCharacteristicId), Guid.Parse(transmitCharacteristicId))
        {

        }

        public BleServiceInfo(string name, Guid serviceId, Guid receiveCharacteristicId, Guid transmitCharacteristicId)
        {
            Name = name;
            ServiceId = serviceId;
            ReceiveCharacteristicId = receiveCharacteristicId;
            TransmitCharacteristicId = transmitCharacteristicId;
        }
    }
}
