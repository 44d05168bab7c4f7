using Selviria.IoM.AppFramework.BLE.Configuration;
using Selviria.IoM.AppFramework.BLE.ErrorHandling;
using Selviria.IoM.AppFramework.BLE.Exceptions;
using Selviria.IoM.AppFramework.BLE.Filters;
using Selviria.IoM.AppFramework.BLE.Hardware.Driver;
using Selviria.IoM.AppFramework.BLE.Hardware.Spec;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Configuration;
using Selviria.IoM.AppFramework.Core.Logging;
using Microsoft.Extensions.Logging;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Selviria.IoM.AppFramework.BLE.Connection
{
    /// <summary>
    /// This is an intermediate state.
    /// It means that the connection is in the process of being established.
    /// As long as this state executes, the connection between the devices is not valid.
    /// </summary>
    internal class Connecting : IConnecting
    {
        #region private members
        private readonly IAdapter adapter;
        private readonly IStateDispatcher dispatcher;
        private readonly IFilterController filterController;
        private readonly IConfigurationCollection configurationCollection;
        private readonly ILogger<Connecting> logger;
        private readonly ILoggerFactory loggerFactory;
        private readonly IBlePeripheral peripheral;
        /// <summary>
        /// The message that started this connection state
        /// </summary>
        private readonly ConnectMessage connectMessage;
        /// <summary>
        /// Used to abort this connecting state
        /// </summary>
        private CancellationTokenSource? cancellationTokenSource;
        /// <summary>
        /// Be used to release the features on abort of the connecting
        /// </summary>
        private FeatureSet? features;
        private readonly TaskCompletionSource<IConnected> waitForConnectedCompletionSource = new();
        #endregion

        #region constructor
        public Connecting(
			ConnectMessage connectMessage,
			IStateDispatcher dispatcher,
            ILoggerFactory logger,
            IAdapter adapter,
            IFilterController filterController,
            IConfigurationCollection configurationCollection)
        {
            this.connectMessage = connectMessage;
            peripheral = connectMessage.Peripheral;
            this.adapter = adapter;
            this.dispatcher = dispatcher;
            this.filterController = filterController;
            this.configurationCollection = configurationCollection;
            this.loggerFactory = logger;
            this.logger = logger.CreateLogger(this);
        }
        #endregion

        #region public methods
        public Task<IConnected> WaitForConnected(CancellationToken cancellationToken)
        {
            // Cancelling the caller's token cancels the connecting attempt through the linked
            // source, but only once Activate has created that source; before that the callback
            // does nothing.
            CancellationTokenRegistration registration = cancellationToken.Register(() => cancellationTokenSource?.Cancel());
            // The registration is released once the completion source finishes, whatever the
            // outcome, so a long-lived caller token does not keep this state reachable.
            this.waitForConnectedCompletionSource.Task.ContinueWith(_ => registration.Dispose(), TaskScheduler.Default);
            return this.waitForConnectedCompletionSource.Task;
        }

        public async Task<IConnectionState> Abort(ConnectTransitionOptions transitionOptions)
        {
			// If the connection already completed, aborting does not tear it down; the caller gets
			// the connected state that was already produced.
			if(this.waitForConnectedCompletionSource.Task.IsCompletedSuccessfully)
			{
                return waitForConnectedCompletionSource.Task.Result;
			}

            // The dispose task is not awaited, so releasing the features runs alongside the
            // cancellation and the disconnect dispatch.
            features?.DisposeAsync();
            cancellationTokenSource?.Cancel();
			this.logger.LogTrace("connecting aborted with options={transition}", transitionOptions);
            return await this.dispatcher.Dispatch(new DisconnectedMessage(transitionOptions, this.peripheral)).ConfigureAwait(false);
        }
        #endregion

        #region private methods
        Task<IConnectionState> IConnectionState.Activate(CancellationToken cancellationToken)
        {
            this.logger.LogTrace("Activated {name} for {peripheral}", nameof(IConnecting), this.peripheral.Id);

            // A linked source lets both the activating token and the WaitForConnected token, as
            // well as Abort, cancel the same attempt.
            cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            return Connect(cancellationTokenSource.Token);
        }

        /// <summary>
        /// Connects to the given <see cref="IBlePeripheral"/> peripheral and 
        /// returns with the state <see cref="IConnected"/>.
        /// </summary>
        /// <param name="cancellationToken">Invoke this cancellationToken to cancel waiting for connection in this state.
        /// If the token is cancelled, an <see cref="OperationCanceledException"/> is thrown.</param>
        private async Task<IConnectionState> Connect(CancellationToken cancellationToken)
        {
            // A peripheral that advertises something other than the supported adapter is refused
            // without any connect attempt, and the waiter has already been failed with error code
            // 1001.
            if (!EnsureLintechPeripheral())
            {
                return await this.dispatcher.Dispatch(
                    new DisconnectMessage(
                        peripheral,
                        ConnectTransitionOptions.NOT_SUPPORTED_PERIPHERAL,
                        features),
                        CancellationToken.None)
                .ConfigureAwait(false);
            }

            // Retries are limited only for an initial pairing where the advertisement
            // is missing or has an unspecified coupling flag. In every other case failed attempts
            // repeat until cancelled.
            bool retryOnAttemptFailure = connectMessage.ConnectTransitionOptions == ConnectTransitionOptions.INITIAL_PAIRING
                && peripheral.ManufacturerAdvertisement is null or
                {
                    Coupling: ManufacturerSpecificAdvertisement.CouplingFlag.UNSPECIFIED
                };
            int retryAttempts = 0;
            IBleConfigurationSection bleConfiguration = configurationCollection.GetSection<IBleConfigurationSection>();
            while (true)
            {
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // Each attempt starts with a fresh feature set, because a failed attempt has
                    // disposed the previous one.
                    features = new FeatureSet(this.loggerFactory);
                    // The first attempt runs at once. Later attempts wait for the configured retry
                    // timeout, and the wait itself can be cancelled.
                    if (retryAttempts > 0)
                        await Task.Delay(bleConfiguration.ConnectionRetryTimeout, cancellationToken).ConfigureAwait(false);

                    retryAttempts++;
                    if (retryOnAttemptFailure)
                    {
                        // The counter grows before the check, so with ConnectionRetryAmount = 3
                        // the attempts are 1, 2 and 3, and the fourth pass gives up.
                        if (retryAttempts > bleConfiguration.ConnectionRetryAmount)
                        {
                            this.logger.LogWarning(
                                "Will cancel the connection process to peripheral {peripheralId} because its exceeded the max number of retries ({maxRetries})",
                                this.peripheral.Id,
                                bleConfiguration.ConnectionRetryAmount);
                            // Exceeding the limit follows the cancellation path, which disconnects
                            // the device and marks the waiter as cancelled.
                            throw new OperationCanceledException();
                        }
                    }

                    IConnectionState state = await EstablishConnection(cancellationToken).ConfigureAwait(false);
                    if (state is IConnected connected)
                        return connected;
                    else
                    {
                        // Dispatching ConnectedMessage produced a state other than IConnected;
                        // this is rethrown unchanged instead of being retried.
                        throw new InvalidConnectionStateException(state);
                    }
                }
                catch (InvalidConnectionStateException)
                {
                    // This catch must stay ahead of the general Exception catch, or the
                    // invalid-state case would be swallowed and retried.
                    throw;
                }
                catch (OperationCanceledException cancelled)
                {
                    // The disconnect covers the device from the current attempt; it uses whatever
                    // DeviceImplementation the peripheral holds at this point.
                    await HandleOperationCancelled().ConfigureAwait(false);
                    this.waitForConnectedCompletionSource.TrySetCanceled(cancelled.CancellationToken);
                    throw;
                }
                catch (Exception exception)
                {
                    // Any other failure releases this attempt's features, and the loop then tries
                    // again.
                    await HandleEstablishConnectionException(exception).ConfigureAwait(false);
                }
            }
        }

        private bool EnsureLintechPeripheral()
        {
            // A peripheral with no manufacturer advertisement is accepted; only a present but
            // different advertisement is rejected.
            if (peripheral.ManufacturerAdvertisement is not null)
            {
                // The coupling flag is ignored here, so the device counts as supported whatever
                // coupling state it advertises.
                if (!peripheral.ManufacturerAdvertisement.Value.Equals(ManufacturerSpecificAdvertisement.LINTECH_CAN2BT, ManufacturerSpecificAdvertisement.Comparison.IGNORING_COUPLING))
                {
                    this.logger.LogWarning("Can't connect to the given peripheral as it's advertisement doesn't indicate it's a {lintechName}!", nameof(ManufacturerSpecificAdvertisement.LINTECH_CAN2BT));
                    this.waitForConnectedCompletionSource.TrySetException(
                        new ConnectionException("Can't connect to the given peripheral as it's advertisement doesn't indicate it's a LINTECH_CAN2BT", 1001));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Connects to the <see cref="IBlePeripheral"/> picked by the given <see cref="ConnectMessage"/>.
        /// </summary>
        /// <param name="cancellationToken">aborts the connection process</param>
        /// <returns>returns with the success response (<see cref="ConnectedMessage"/>, if this method is exited without an exception.</returns>
        /// <exception cref="OperationCanceledException">If the connection process is aborted via the cancellationToken</exception>
        private async Task<IConnectionState> EstablishConnection(CancellationToken cancellationToken)
        {
            // Connect must have assigned features before this call, since every resource opened
            // below is registered in the set for cleanup.
            if (features is null)
                throw new InvalidOperationException("The FeatureSet has to initialized before establishing the connection.");

            this.logger.LogTrace("Connect for {peripheralId}", peripheral.Id);
            IDevice device = await this.adapter.ConnectToKnownDeviceAsync(peripheral.Id, cancellationToken: cancellationToken)
                .ConfigureAwait(false);

            this.logger.LogTrace("connected to device {deviceName}", device.Name);
            // The connected device is stored on the peripheral because the channel helpers and the
            // cancellation disconnect read it from there.
            peripheral.DeviceImplementation = device;
            // The connection handle is registered first, so disposing the features disconnects the
            // device even when a later step fails.
            await features.Add(new ConnectionHandle(adapter, device)).ConfigureAwait(false);

            this.logger.LogTrace("opening command channel");
            (BleDataChannel commandChannel, BleCommandController commands) = await OpenCommandChannel(cancellationToken).ConfigureAwait(false);
            // The command controller is added without awaiting, unlike the other additions.
            features.Add(commands);
            await features.Add("COMMANDCHANNEL", commandChannel).ConfigureAwait(false);

            this.logger.LogTrace("applying filters");
            // Filters are sent over the command channel, so that channel must be open before this
            // step and the CAN bus opened after it.
            await this.filterController.ApplyTo(commands, cancellationToken).ConfigureAwait(false);

            this.logger.LogTrace("opening can bus");
            BleDataChannel canBus = await OpenCanBus(cancellationToken).ConfigureAwait(false);
            await features.Add("CANBUS", canBus).ConfigureAwait(false);

            this.logger.LogTrace("dispatching connected message");
            // The connected message is dispatched without the attempt token, so a late
            // cancellation does not interrupt the hand-off to the connected state.
            var state = await this.dispatcher.Dispatch(new ConnectedMessage(peripheral, features), CancellationToken.None).ConfigureAwait(false);
            // The waiter is completed only for a connected state, and Connect turns any other
            // state into InvalidConnectionStateException.
            if (state is IConnected connectedState)
                waitForConnectedCompletionSource.TrySetResult(connectedState);
			return state;
        }

        private async Task HandleEstablishConnectionException(Exception exception)
        {
            this.logger.LogInformation(exception, "Exception occured while connecting to peripheral {peripheral}", this.peripheral);
            if (features is not null)
            {
                // A failure while disposing is only logged, so it cannot stop the retry loop.
                try { await features.DisposeAsync().ConfigureAwait(false); }
                catch (Exception e)
                {
                    this.logger.LogWarning("Exception occurred while disposing features: {e}", e);
                }
            }
        }

        private async Task HandleOperationCancelled()
        {
            this.logger.LogTrace("Connecting cancelled");
            try
            {
                // Errors from the disconnect are logged, so the original cancellation is still
                // rethrown.
                await this.adapter.DisconnectDeviceAsync(peripheral.DeviceImplementation).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                this.logger.LogWarning("Exception occurred while disconnecting from device: {e}", e);
            }
        }

        private Task<BleDataChannel> OpenCanBus(CancellationToken cancellationToken)
            => BleDataChannel.Create(peripheral.DeviceImplementation, DeviceSpecification.CAN_SERVICE, loggerFactory, cancellationToken);

        private async Task<(BleDataChannel dataChannel, BleCommandController commands)> OpenCommandChannel(CancellationToken cancellationToken)
        {
            var commandChannel = await BleDataChannel.Create(
                peripheral.DeviceImplementation,
                DeviceSpecification.COMMAND_SERVICE,
                loggerFactory,
                cancellationToken)
                .ConfigureAwait(false);
            // The command timeout is read from configuration each time a channel is opened.
            var commands = new BleCommandController(commandChannel)
            {
                Timeout = configurationCollection.GetSection<IBleConfigurationSection>().CommandsTimeout
            };
            return (commandChannel, commands);
        }

        /// <summary>
        /// This class is used to hold state in the <see cref="FeatureSet"/> of it's parent <see cref="Connecting"/> state instance.
        /// Normally the <see cref="IConnected"/> state implementation would disconnect from the device when it would exit (hence it held the <see cref="FeatureSet"/>).
        /// As we know the returned state may not be such one, we would have to investigate the after connect returned and dispose <see cref="IConnected"/> instances when required.
        /// Therefore it's better to cascade the <see cref="FeatureSet"/> and even the <see cref="IDevice"/> to it's parent state <see cref="Connecting"/> and add this class here.
        /// This will ensure that requested objects will be cleaned up.
        /// </summary>
        private sealed class ConnectionHandle : SafeAsyncDisposable
        {
            private readonly IAdapter adapter;
            private readonly IDevice device;

            public ConnectionHandle(IAdapter adapter, IDevice device)
            {
                this.adapter = adapter;
                this.device = device;
            }
            /// <summary>
            /// Disposing the handle disconnects the device, which ties the device's lifetime to the
            /// feature set that holds this handle.
            /// </summary>
            protected override ValueTask DisposeAsync(bool disposing)
                => new ValueTask(this.adapter.DisconnectDeviceAsync(this.device));
        }
        #endregion
    }
}
