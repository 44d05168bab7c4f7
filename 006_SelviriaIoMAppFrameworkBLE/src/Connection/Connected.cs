using Selviria.IoM.AppFramework.BLE.Hardware.Driver;
using Selviria.IoM.AppFramework.BLE.Hardware.Spec;
using Selviria.IoM.AppFramework.Core.Logging;
using Microsoft.Extensions.Logging;

namespace Selviria.IoM.AppFramework.BLE.Connection;

/// <summary>
/// State with an established link. It holds the link's features (command channel, commands and CAN
/// bus channel) until a disconnect hands them to the disconnecting state. A channel that finds the
/// link gone ends the connection like a lost link reported by the adapter.
/// </summary>
internal sealed class Connected : IConnected
{
    private readonly IStateDispatcher stateDispatcher;
    private readonly ILogger<Connected> logger;
    private readonly FeatureSet features;
    private readonly IBlePeripheral peripheral;
    private readonly BleDataChannel canBusChannel;
    private readonly BleDataChannel commandChannel;
    private Task<IConnectionState>? disconnect;

    public Connected(ConnectedMessage connectedMessage,
                     IStateDispatcher stateDispatcher,
                     ILoggerFactory loggerFactory)
    {
        this.stateDispatcher = stateDispatcher;
        logger = loggerFactory.CreateLogger<Connected>(this);
        features = connectedMessage.Features;
        peripheral = connectedMessage.Peripheral;
        canBusChannel = features.Resolve<BleDataChannel>(FeatureName.CANBUS);
        commandChannel = features.Resolve<BleDataChannel>(FeatureName.COMMANDCHANNEL);
        Commands = features.Resolve<IBleCommandController>();
    }

    public IDataChannel<BleFrame> CanBusChannel => canBusChannel;

    public IDataChannel<BleFrame> CommandChannel => commandChannel;

    public IBleCommandController Commands { get; }

    Task<IConnectionState> IConnectionState.Activate(CancellationToken cancellationToken)
    {
        logger.LogTrace("Activated for {peripheral}", peripheral);
        canBusChannel.ConnectionLost += OnConnectionLost;
        commandChannel.ConnectionLost += OnConnectionLost;
        return Task.FromResult<IConnectionState>(this);
    }

    /// <summary>
    /// Only the first call dispatches the disconnect; later calls, such as a lost link reported by
    /// both channels, get the same result.
    /// </summary>
    public Task<IConnectionState> Disconnect(ConnectTransitionOptions transitionOptions)
    {
        lock (features)
        {
            if (disconnect != null)
            {
                return disconnect;
            }

            logger.LogTrace("Disconnect for {peripheral} with options={transition}", peripheral, transitionOptions);
            canBusChannel.ConnectionLost -= OnConnectionLost;
            commandChannel.ConnectionLost -= OnConnectionLost;
            return disconnect = stateDispatcher.Dispatch(new DisconnectMessage(peripheral, transitionOptions, features));
        }
    }

    private void OnConnectionLost(object? sender, EventArgs e)
    {
        logger.LogTrace("Connection to {peripheral} lost", peripheral);
        _ = Disconnect(ConnectTransitionOptions.AUTO_RECONNECT);
    }
}
