/*
 * Builds the connection-parameter command as ASCII text. ToString formats the four byte values
 * into a CONF= line, and ToFrame encodes that same string, so the logged text and the sent frame
 * match.
 */
using System;
using System.Text;

namespace Selviria.IoM.AppFramework.BLE.Hardware.Spec
{
    internal sealed class ConnectionParametersCommandRequest : BleCommandRequest
    {
        public byte MinConnectionInterval
        {
            get;
        }
        public byte MaxConnectionInterval
        {
            get;
        }
        public byte SlaveLatency
        {
            get;
        }
        public byte AdvertisingInterval
        {
            get;
        }

        public ConnectionParametersCommandRequest(byte minConnectionInterval, byte maxConnectionInterval, byte slaveLatency, byte advertisingInterval)
        {
            MinConnectionInterval = minConnectionInterval;
            MaxConnectionInterval = maxConnectionInterval;
            SlaveLatency = slaveLatency;
            AdvertisingInterval = advertisingInterval;
        }

        public override string ToString()
        {
            // Values are written as decimal numbers: parameters 6, 12, 0 and 100 give
            // "CONF=6,12,0,100". No terminator byte is appended, unlike the filter frame.
            return $"CONF={MinConnectionInterval},{MaxConnectionInterval},{SlaveLatency},{AdvertisingInterval}";
        }

        public override ReadOnlyMemory<byte> ToFrame()
        {
            return Encoding.ASCII.GetBytes(ToString());
        }
    }
}
