using System.ComponentModel;

namespace Selviria.IoM.AppFramework.BLE.Hardware.Spec;

/// <summary>
/// Represents the status values that the can2bt hardware is supposed to publish (for reading) by CMD response or broadcast.
/// </summary>
public interface ICan2BtStatus : INotifyPropertyChanged
{
    /// <summary>
    /// These values come from adapter responses or broadcasts and may lag behind the hardware.
    /// </summary>
    public double         ActualConnectionInterval { get; }
    public byte           ActualSlaveLatency       { get; }
    public sbyte          AdapterRawRssi           { get; }
    public bool           CanBusNotReachable       { get; }
    public bool           FiFoBufferOverFlow       { get; }
    public double         FirmwareVersionBle       { get; }
    public double         FirmwareVersionStm       { get; }
    public DateTimeOffset LastUpdate               { get; }

    /// <summary>
    /// Checks LastUpdate to tell whether the values are recent.
    /// </summary>
    public bool IsUpToDate();
}
