namespace Selviria.IoM.AppFramework.BLE.Configuration;


/// <summary>
/// Represents the type of BLE scan operation. See: https://github.com/xabre/xamarin-bluetooth-le/wiki/Scanning
/// </summary>
public enum BleScanMode
{
    /// <summary>
    /// Neither the adapter nor we interfere with the advertisement and in case we interested in reading all advertisement data, we might never discover this device. Not implemented yet.
    /// </summary>
    PASSIVE,
    /// <summary>
    /// A balanced scan mode both from an efficiency and battery-use standpoint.
    /// </summary>
    LOW_POWER,
    /// <summary>
    /// Designed for more back-to-back scans to avoid missing any peripherals. Not implemented yet.
    /// </summary>
    BALANCED,
    /// <summary>
    /// The default scan mode which superseeds all other settings and consumes lots of power, used as fallback.
    /// </summary>
    LOW_LATENCY
}
