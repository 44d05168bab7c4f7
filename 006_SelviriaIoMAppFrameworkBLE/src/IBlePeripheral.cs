using Selviria.IoM.AppFramework.BLE.Hardware.Spec;
using Plugin.BLE.Abstractions.Contracts;

namespace Selviria.IoM.AppFramework.BLE;

/// <summary>
/// Represents the peripheral device in the application and provides access to the underlying hardware peripheral
/// for the internal libraries components.
/// </summary>
public interface IBlePeripheral
{
    /// <summary>
    /// The device object can be swapped, for example after rediscovery, while Id stays the same.
    /// </summary>
    internal IDevice DeviceImplementation { get; set; }
    public string Name { get; }
    public Guid   Id   { get; }
    /// <summary>
    /// Null when the advertisement carried no manufacturer data.
    /// </summary>
    public ManufacturerSpecificAdvertisement? ManufacturerAdvertisement { get; }
}
