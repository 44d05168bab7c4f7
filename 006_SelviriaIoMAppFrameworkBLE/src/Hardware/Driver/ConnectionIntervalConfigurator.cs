/*
 * Translates a requested connection priority into a BLE connection-parameters command and sends it
 * over the first available connection. AdjustConnectionInterval picks the interval value, and
 * ApplyConfiguration builds and sends the command. The result is false only when there is no
 * connection; a failed or timed-out send surfaces as an exception rather than false.
 */
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.BLE.Configuration;
using Selviria.IoM.AppFramework.BLE.Connection;
using Selviria.IoM.AppFramework.BLE.Hardware.Spec;

namespace Selviria.IoM.AppFramework.BLE.Hardware.Driver;

[NeedsMigration("This class doesn't know the concept of multiple simultaneous connections yet")]
internal sealed class ConnectionIntervalConfigurator : IConnectionIntervalConfigurator
{
    private const byte DEFAULT_SLAVE_LATENCY = 0;
    private const byte DEFAULT_ADVERTISING_INTERVAL = 20;
    private const byte CONNECTION_INTERVAL_PRIORITY_HIGH = 12; // low latency 15 ms
    private const byte CONNECTION_INTERVAL_PRIORITY_LOW = 50; // low energy 62.5 ms

    private readonly IBleFramework bleFramework;

    public ConnectionIntervalConfigurator(IBleFramework bleFramework)
    {
        this.bleFramework = bleFramework;
    }

    public Task<bool> AdjustConnectionInterval(ConnectionPriority desiredConnectionPriority)
    {
        byte connectionInterval = ConnectionIntervalForPriority(desiredConnectionPriority);
        return ApplyConfiguration(connectionInterval);
    }

    private async Task<bool> ApplyConfiguration(byte connectionInterval)
    {
        if (!bleFramework.TryGetFirstConnection(out IConnected? connected)) return false;

        // The same interval value is passed as both of the first two arguments, together with the
        // default latency and advertising interval.
        var command = new ConnectionParametersCommandRequest(connectionInterval,
                                                             connectionInterval,
                                                             DEFAULT_SLAVE_LATENCY,
                                                             DEFAULT_ADVERTISING_INTERVAL);
        await connected.Commands.Send(command).ConfigureAwait(false);
        return true;
    }

    private static byte ConnectionIntervalForPriority(ConnectionPriority priority)
    {
        // Only LOW maps to 50; every other priority maps to 12.
        return priority == ConnectionPriority.LOW ? CONNECTION_INTERVAL_PRIORITY_LOW : CONNECTION_INTERVAL_PRIORITY_HIGH;
    }
}
