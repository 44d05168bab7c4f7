using Selviria.IoM.AppFramework.BLE.Hardware.Driver;
using Selviria.IoM.AppFramework.BLE.Hardware.Spec;

namespace Selviria.IoM.AppFramework.BLE.Connection;

public interface IConnected : IConnectionState
{
    /// <summary>
    /// Returns the state reached after disconnecting, which need not be IDisconnected.
    /// </summary>
    public Task<IConnectionState> Disconnect( ConnectTransitionOptions transitionOptions );
    /// <summary>
    /// Input only for can messages (other messages wont come via this channel instance!)
    /// </summary>
    public IDataChannel< BleFrame > CanBusChannel { get; }
    /// <summary>
    /// Carries adapter commands, kept apart from CAN traffic on CanBusChannel.
    /// </summary>
    public IDataChannel< BleFrame > CommandChannel { get; }
    /// <summary>
    /// <para>
    /// adapter specific quick-commands that do not require much extra memory in embedded firmware
    /// </para>
    /// <para>
    /// send through control channel
    /// </para>
    /// </summary>
    public IBleCommandController Commands { get; }
}
