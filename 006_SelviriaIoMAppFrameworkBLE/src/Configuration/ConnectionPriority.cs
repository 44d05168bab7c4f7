namespace Selviria.IoM.AppFramework.BLE.Configuration;


/// <summary>
/// Represents the priority value of connection to a BLE peripheral.
/// </summary>
public enum ConnectionPriority
{
    /// <summary>
    /// Mapped to a connection interval through IConnectionIntervalConfigurator.
    /// </summary>
    LOW,
    HIGH
}
