/*
 * Bridges a BLE device's receive and transmit characteristics to a frame channel. Notifications
 * from the receive characteristic are copied into a bounded input queue, and a background loop
 * forwards them to Input's observers. Frames written to Output are queued, and a second loop
 * writes them one at a time to the transmit characteristic. Create builds the instance, subscribes
 * to notifications, starts both loops and combines them with the event subscription into
 * Completion. DisposeAsync cancels the shared token, completes the queues and the observable, and
 * returns Completion. Write failures that look like a lost connection raise ConnectionLost instead
 * of ending the outgoing loop.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Channels;
using Selviria.IoM.AppFramework.BLE.ErrorHandling;
using Selviria.IoM.AppFramework.BLE.Hardware.Spec;
using Selviria.IoM.AppFramework.BLE.Rx;
using Selviria.IoM.AppFramework.BLE.Threading;
using Selviria.IoM.AppFramework.Core;
using Microsoft.Extensions.Logging;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;

namespace Selviria.IoM.AppFramework.BLE.Hardware.Driver;

internal sealed class BleDataChannel : SafeAsyncDisposable, IDataChannel<BleFrame>
{
    /// <summary>
    /// Applies to each queue separately: up to 500 frames may wait in the input queue and 500 in
    /// the output queue.
    /// </summary>
    public const ushort CHANNEL_CAPACITY = 500;

    // This is just a fraction of the actual hex number on iOS, but should be compatible on both platforms
    private const string DISCONNECT_ERROR_IDENTIFIER = "DISCONNECTED";

    /// <summary>
    /// Shared by the characteristic lookup, the event subscription and both loops; only
    /// DisposeAsync cancels it.
    /// </summary>
    private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
    private readonly IDevice device;
    private readonly Channel<BleFrame> inputChannel;
    private readonly Observable<BleFrame> inputObservable = new Observable<BleFrame>();
    private readonly ILogger logger;
    private readonly Channel<BleFrame> outputChannel;
    private readonly BleServiceInfo serviceInfo;
    /// <summary>
    /// Set by StartHandleIncoming; it stays null if creation fails before the subscription is made.
    /// </summary>
    private CancellableEventSubscription? incomingSubscription;

    public IObservable<BleFrame> Input => inputObservable;

    public ChannelWriter<BleFrame> Output => outputChannel.Writer;

    /// <summary>
    /// Stays an already completed task until Create has started the loops, so disposing earlier has
    /// nothing to wait for.
    /// </summary>
    public Task Completion { get; private set; } = Task.CompletedTask;

    public event EventHandler? ConnectionLost;

    private BleDataChannel(IDevice device, BleServiceInfo serviceInfo, ILoggerFactory logger)
    {
        this.device = device;
        this.serviceInfo = serviceInfo;
        this.logger = logger.CreateLogger(ToString());

        // Several senders may write at the same time, while the outgoing loop is the only reader.
        // When 500 frames are queued, Output.WriteAsync waits for room.
        var outputChannelOptions = new BoundedChannelOptions(CHANNEL_CAPACITY) {
            FullMode = BoundedChannelFullMode.Wait,
            SingleReader = true,
            SingleWriter = false,
            AllowSynchronousContinuations = false
        };
        outputChannel = Channel.CreateBounded<BleFrame>(outputChannelOptions);

        // Only the notification handler writes, using TryWrite, which returns false instead of
        // waiting when the queue is full.
        var inputChannelOptions = new BoundedChannelOptions(CHANNEL_CAPACITY) {
            FullMode = BoundedChannelFullMode.Wait,
            SingleReader = true,
            SingleWriter = true,
            AllowSynchronousContinuations = false
        };
        inputChannel = Channel.CreateBounded<BleFrame>(inputChannelOptions);
    }

    public static async Task<BleDataChannel> Create(IDevice device, BleServiceInfo serviceInfo, ILoggerFactory logger, CancellationToken cancellationToken)
    {
        var channel = new BleDataChannel(device, serviceInfo, logger);
        // If the caller cancels during creation, the half-built instance is disposed. The
        // registration is released before returning, so later cancellation of that token no longer
        // affects the returned channel.
        CancellationTokenRegistration registration = cancellationToken.Register(() => channel.DisposeAsync());

        Exception? error = null;
        try
        {
            // Start listening on the characteristic for incoming data.
            // If listening were started before, any event received while the channel handling doesn't run would be lost.
            await channel.StartHandleIncoming().ConfigureAwait(false);

            // Listen on the input channel. If these handlers were missing, already listening would fail (no incoming subscriber) 
            Task incoming = channel.HandleIncoming(channel.cancellation.Token);
            Task outgoing = channel.HandleOutgoing(channel.cancellation.Token);
            // Completion faults if any of the three parts faults, for example when a write error
            // that is not a connection loss escapes the outgoing loop.
            channel.Completion = Task.WhenAll(channel.incomingSubscription.Completion, incoming, outgoing);
        }
        catch (Exception ex)
        {
            error = ex;
        }

        await registration.DisposeAsync();
        // Rethrows the captured exception with its original stack trace.
        if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        return channel;
    }

    public override string ToString()
    {
        return $"{serviceInfo.Name} ble data channel";
    }

    protected override ValueTask DisposeAsync(bool disposing)
    {
        cancellation.Cancel();
        inputObservable.Complete();
        outputChannel.Writer.TryComplete();
        inputChannel.Writer.TryComplete();
        incomingSubscription?.Dispose();
        return new ValueTask(Completion);
    }

    private async Task StartHandleIncoming()
    {
        ICharacteristic characteristic = await ResolveReceiveCharacteristic(cancellation.Token).ConfigureAwait(false);
        // The handler is attached before updates are started so that the first notification
        // already reaches OnIncoming. The second delegate is the matching detach.
        incomingSubscription = new CancellableEventSubscription(() => characteristic.ValueUpdated += OnIncoming,
                                                                () => characteristic.ValueUpdated -= OnIncoming,
                                                                cancellation.Token);
        await characteristic.StartUpdatesAsync().ConfigureAwait(false);
    }

    private Task<ICharacteristic> ResolveReceiveCharacteristic(CancellationToken cancellationToken)
    {
        return device.GetServiceCharacteristic(serviceInfo.ServiceId, serviceInfo.ReceiveCharacteristicId, cancellationToken);
    }

    private Task<ICharacteristic> ResolveTransmitCharacteristic(CancellationToken cancellationToken)
    {
        return device.GetServiceCharacteristic(serviceInfo.ServiceId, serviceInfo.TransmitCharacteristicId, cancellationToken);
    }

    private void OnIncoming(object? sender, CharacteristicUpdatedEventArgs e)
    {
        // The bytes are copied so that the frame owns its data instead of sharing the
        // characteristic's array.
        byte[] current = e.Characteristic.Value;
        byte[] targetData = new byte[current.Length];
        Array.Copy(current, targetData, current.Length);
        var data = new ReadOnlyMemory<byte>(targetData, 0, current.Length);
        var frame = new BleFrame(data);

        // When the input queue is full, the frame is dropped after a logged warning, so the event
        // handler never blocks.
        if (!inputChannel.Writer.TryWrite(frame))
        {
            logger.LogWarning($"Failed to handle incoming frame {frame}. Wasn't able to write to input channel");
        }
    }

    private Task HandleIncoming(CancellationToken cancellationToken = default)
    {
        return ReadAndHandleAll(inputChannel.Reader,
                                frame =>
                                {
                                    // Observer exceptions are logged and swallowed so that one
                                    // failing observer does not end the incoming loop.
                                    try
                                    {
                                        logger.LogTrace($"Informing about incoming frame {frame}");
                                        inputObservable.Notify(frame);
                                    }
                                    catch (Exception ex)
                                    {
                                        logger.LogError($"An observer threw an exception when being informed about incoming frame {frame}: {ex.Message}");
                                    }

                                    return Task.CompletedTask;
                                },
                                cancellationToken);
    }

    private Task HandleOutgoing(CancellationToken cancellationToken)
    {
        return ReadAndHandleAll(outputChannel.Reader,
                                async frame =>
                                {
                                    logger.LogTrace($"Writing frame {frame} to characteristic");

                                    try
                                    {
                                        // The transmit characteristic is looked up again for every
                                        // frame.
                                        ICharacteristic transmitCharacteristic =
                                            await ResolveTransmitCharacteristic(cancellationToken).ConfigureAwait(false);
                                        await transmitCharacteristic.WriteAsync(frame.Data.ToArray(), cancellationToken).ConfigureAwait(false);
                                    }
                                    catch (Exception ex)
                                    {
                                        logger.LogError($"An exception occurred when writing frame {frame}: {ex.Message}");

                                        // A lost connection is reported and the loop moves on to
                                        // the next frame. Any other error is rethrown, which ends
                                        // the outgoing loop and faults Completion.
                                        if (IsConnectionLostIndication(ex))
                                        {
                                            ConnectionLost?.Invoke(this, EventArgs.Empty);
                                            return;
                                        }

                                        throw;
                                    }
                                },
                                cancellationToken);
    }

    private static async Task ReadAndHandleAll(ChannelReader<BleFrame> reader, Func<BleFrame, Task> handle, CancellationToken cancellationToken)
    {
        // WaitToReadAsync takes no token, so the loop ends when the writer is completed or, at the
        // next frame, after cancellation (frames still buffered then are dropped).
        while (await reader.WaitToReadAsync().ConfigureAwait(false))
        {
            if (cancellationToken.IsCancellationRequested) break;
            // An OperationCanceledException from the read or the handler is swallowed, and the
            // loop checks the token again at its next wake-up.
            try
            {
                BleFrame frame = await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
                await handle(frame).ConfigureAwait(false);
            }
            catch (OperationCanceledException) { }
        }
    }

    private static bool IsConnectionLostIndication(Exception ex)
    {
        // An exception counts as a lost connection if its message contains the identifier,
        // ignoring case, or if it is a CharacteristicReadException or ConnectionException.
        return (ex.Message?.Contains(DISCONNECT_ERROR_IDENTIFIER, StringComparison.OrdinalIgnoreCase) ?? false) || ex is CharacteristicReadException ||
               ex is ConnectionException;
    }
}
