using Selviria.IoM.AppFramework.BLE.Configuration;

namespace Selviria.IoM.AppFramework.BLE.Hardware.Driver;

/// <summary>
/// Provides mechanism in order to change serial data speed between the can2bt adapter and host device.
/// </summary>
public interface IConnectionIntervalConfigurator
{
    /// <summary>
    /// Returns <value>true</value> whenever there was a positive confirmation from
    /// provided hardware that these property changes were successfully applied
    /// </summary>
    public Task< bool > AdjustConnectionInterval( ConnectionPriority desiredConnectionPriority );
}
