/*
 * Disconnected connection state. Connect sends a connect message through the state dispatcher and
 * returns the state the dispatcher produces. Activate removes the stored connection after a user
 * disconnect or an unsupported peripheral, and with AUTO_RECONNECT options it connects again
 * immediately.
 */
using Selviria.IoM.AppFramework.Core.Logging;
using Microsoft.Extensions.Logging;

namespace Selviria.IoM.AppFramework.BLE.Connection;

internal sealed class Disconnected : IDisconnected
{
    private readonly IStateDispatcher stateDispatcher;
    private readonly IBlePeripheral peripheral;
    private readonly ILogger<Disconnected> logger;
    private readonly IConnectionStorage connectionStorage;

    public Disconnected(DisconnectedMessage disconnectedMessage,
                        IStateDispatcher stateDispatcher,
                        ILoggerFactory loggerFactory,
                        IConnectionStorage connectionStorage) : this(disconnectedMessage.Peripheral, stateDispatcher, loggerFactory, connectionStorage)
    {
        // Overrides the AUTO_RECONNECT default with the options carried by the disconnected
        // message.
        this.connectTransitionOptions = disconnectedMessage.ConnectTransitionOptions;
    }

    /// <summary>
    /// A state built from a peripheral alone keeps this default, so activating it starts a
    /// reconnect.
    /// </summary>
    private readonly ConnectTransitionOptions connectTransitionOptions = ConnectTransitionOptions.AUTO_RECONNECT;
    /// <summary>
    /// Exposed through IDisconnected.NeedsActivation.
    /// </summary>
    private bool needsActivation = true;

    public Disconnected(IBlePeripheral peripheral,
                        IStateDispatcher stateDispatcher,
                        ILoggerFactory loggerFactory,
                        IConnectionStorage connectionStorage)
    {
        this.stateDispatcher = stateDispatcher;
        this.logger = loggerFactory.CreateLogger<Disconnected>(this);
        this.peripheral = peripheral;
        this.connectionStorage = connectionStorage;
    }

    private bool SelfAutoReconnect => connectTransitionOptions == ConnectTransitionOptions.AUTO_RECONNECT;

    bool IDisconnected.NeedsActivation => needsActivation;

    ConnectTransitionOptions? IDisconnected.TransitionOptions => connectTransitionOptions;

    public Task<IConnectionState> Connect(ConnectTransitionOptions connectTransitionOptions, CancellationToken cancellationToken = default)
    {
        if(peripheral == null)
        {
            throw new InvalidOperationException("peripheral is not set!");
        }

        logger.LogTrace("Connect for {peripheral}", peripheral);
        var connectMessage = new ConnectMessage(peripheral, connectTransitionOptions);
        return stateDispatcher.Dispatch(connectMessage, cancellationToken);
    }

    async Task<IConnectionState> IConnectionState.Activate(CancellationToken cancellationToken)
    {
        // Cleared before the storage and connect awaits, so it reads false even when they fail.
        needsActivation = false;
        logger.LogTrace(
            "Activated for {peripheral}; DisconnectOptions={connectTransitionOptions}; AutoReconnect={SelfAutoReconnect}",
            peripheral, connectTransitionOptions, SelfAutoReconnect);

        // Only these two options drop the stored entry, so such a peripheral is not restored from
        // storage later; other options keep the entry.
        if(connectTransitionOptions is ConnectTransitionOptions.BY_USER or ConnectTransitionOptions.NOT_SUPPORTED_PERIPHERAL)
        {
            await connectionStorage.Remove(peripheral.Id).ConfigureAwait(false);
        }

        if(SelfAutoReconnect)
        {
            // Returns the state the connect dispatch yields instead of this state.
            return await Connect(ConnectTransitionOptions.AUTO_RECONNECT, cancellationToken).ConfigureAwait(false);
        }

        return this;
    }
}
