/*
 * Disconnecting connection state. Activate disposes the feature set, disconnects the device
 * through the adapter if it is still connected, and then dispatches a disconnected message. The
 * resulting state goes to every WaitForDisconnected caller through one shared completion source.
 */
using Selviria.IoM.AppFramework.Core;
using Microsoft.Extensions.Logging;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Selviria.IoM.AppFramework.Core.Logging;

namespace Selviria.IoM.AppFramework.BLE.Connection;

internal class Disconnecting : IDisconnecting
{
    private readonly IAdapter adapter;
    private readonly IStateDispatcher stateDispatcher;
    private readonly ILogger<Disconnecting> logger;
    private readonly FeatureSet? features;

    /// <summary>
    /// All waiters share this one source, so cancelling any single waiter's token, or Activate's
    /// token, cancels the task that every waiter holds.
    /// </summary>
    private readonly TaskCompletionSource<IConnectionState> waitForDisconnectedCompletionSource = new();
    private readonly IBlePeripheral peripheral;
    private readonly ConnectTransitionOptions connectTransitionOptions;

    public Disconnecting(DisconnectMessage disconnectMessage,
                         IStateDispatcher stateDispatcher,
                         ILoggerFactory loggerFactory,
                         IAdapter adapter)
    {
        logger = loggerFactory.CreateLogger<Disconnecting>(this);
        this.adapter = adapter;
        this.stateDispatcher = stateDispatcher;
        features = disconnectMessage.Features;
        peripheral = disconnectMessage.Peripheral;
        connectTransitionOptions = disconnectMessage.ConnectTransitionOptions;
    }

    async Task<IConnectionState> IConnectionState.Activate(CancellationToken cancellationToken)
    {
        logger.LogTrace("Activated for {peripheral}", peripheral);
        try
        {
            using CancellationTokenRegistration registration = cancellationToken.Register(() => waitForDisconnectedCompletionSource.TrySetCanceled());

            // Activate's token cancels only the waiters' task; the feature disposal, the
            // disconnect and the dispatch below run without it.
            if(features != null)
            {
                await features.DisposeAsync().ConfigureAwait(false);
            }

            var device = peripheral.DeviceImplementation;

            // A device that is not in the Connected state skips the adapter call, yet the
            // disconnected message is still dispatched.
            if(device.State == DeviceState.Connected)
            {
                logger.LogTrace("disconnecting device");
                await adapter.DisconnectDeviceAsync(device).ConfigureAwait(false);
                logger.LogTrace("device disconnected: device.State={deviceState}", device.State);
            }

            // Waiters get the same disconnected state returned here. Errors are logged,
            // passed to waiters and rethrown.
            IConnectionState disconnected =
                await stateDispatcher.Dispatch(new DisconnectedMessage(connectTransitionOptions, peripheral))
                                     .ConfigureAwait(false);
            // TrySetResult is used because a cancellation may already have completed the source;
            // in that case waiters keep the cancelled task, while the state is still returned to
            // the caller.
            waitForDisconnectedCompletionSource.TrySetResult(disconnected);
            return disconnected;
        }
        catch(Exception exception)
        {
            logger.LogError(exception, "Exception during disconnecting");
            waitForDisconnectedCompletionSource.TrySetException(exception);
            throw;
        }
    }

    /// <summary>
    /// The registration is disposed once the wait completes, so cancellation takes effect while the
    /// wait is pending.
    /// </summary>
    public Task<IConnectionState> WaitForDisconnected(CancellationToken cancellationToken)
    {
        // Each call adds its own registration; for example, three waiters add three, and each is
        // disposed when the shared task completes.
        CancellationTokenRegistration registration = cancellationToken.Register(() => waitForDisconnectedCompletionSource.TrySetCanceled());
        waitForDisconnectedCompletionSource.Task.ContinueWith(_ => registration.Dispose(), TaskScheduler.Default);
        return waitForDisconnectedCompletionSource.Task;
    }
}
