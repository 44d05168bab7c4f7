// Stands in for the Plugin.BLE value types (enums, advertisement records, connect parameters, trace hook) the BLE framework uses.
using System;
using Plugin.BLE.Abstractions.Contracts;

namespace Plugin.BLE.Abstractions
{
    public enum DeviceState
    {
        Disconnected,
        Connected
    }

    public enum ConnectionInterval
    {
        High,
        Low
    }

    public enum ScanMode
    {
        Passive,
        LowPower,
        Balanced,
        LowLatency
    }

    /// <summary>
    /// Empty in this stub, so only its default value 0 can be held; Plugin.BLE names Default,
    /// WithResponse and WithoutResponse.
    /// </summary>
    public enum CharacteristicWriteType
    {
    }

    [Flags]
    public enum CharacteristicPropertyType
    {
        Write = 8,
        Notify = 16
    }

    /// <summary>Advertisement data types (the AD type byte of a record).</summary>
    public enum AdType
    {
        ManufacturerSpecificData = 0xFF
    }

    public class AdvertisementRecord
    {
        public AdvertisementRecord(AdType type, byte[] data)
        {
            Type = type;
            Data = data;
        }

        public AdType Type { get; }
        public byte[] Data { get; }
    }

    public struct ConnectParameters
    {
    }

    /// <summary>The plugin's single trace hook; the adapter reports scans and connections through it.</summary>
    public static class Trace
    {
        public static Action<string, object[]> TraceImplementation { get; set; }

        public static void Message(string format, params object[] args)
        {
            TraceImplementation?.Invoke(format, args);
        }
    }
}

namespace Plugin.BLE.Abstractions.EventArgs
{
    public class DeviceEventArgs : System.EventArgs
    {
        public IDevice Device { get; set; }
    }

    public class DeviceErrorEventArgs : DeviceEventArgs
    {
        public string ErrorMessage { get; set; }
    }

    public class CharacteristicUpdatedEventArgs : System.EventArgs
    {
        public CharacteristicUpdatedEventArgs(ICharacteristic characteristic)
        {
            Characteristic = characteristic;
        }

        public ICharacteristic Characteristic { get; }
    }

    public class BluetoothStateChangedArgs : System.EventArgs
    {
        public BluetoothStateChangedArgs(BluetoothState oldState, BluetoothState newState)
        {
            OldState = oldState;
            NewState = newState;
        }

        public BluetoothState OldState { get; }
        public BluetoothState NewState { get; }
    }
}

namespace Plugin.BLE.Abstractions.Exceptions
{
    public class CharacteristicReadException : Exception
    {
    }

    public class DeviceConnectionException : Exception
    {
        public DeviceConnectionException(Guid deviceId, string deviceName, string message) : base(message)
        {
            DeviceId = deviceId;
            DeviceName = deviceName;
        }

        public Guid DeviceId { get; }
        public string DeviceName { get; }
    }
}
