/*
 * Serializes command requests to a BLE peripheral so that only one is outstanding at a time, and
 * matches each response frame to the oldest pending request. Send queues a request handle under a
 * lock, writes it at once if the queue was empty, and awaits the handle's task. OnIncoming settles
 * the head of the queue from response frames, and Send's finally block then dequeues it and writes
 * the next request. Each request runs under a token that links the caller's token, a per-call
 * timeout and the controller-wide token that Dispose cancels.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core.ErrorHandling;
using Selviria.IoM.AppFramework.BLE.ErrorHandling;
using Selviria.IoM.AppFramework.BLE.Hardware.Spec;
using static Selviria.IoM.AppFramework.BLE.Hardware.Spec.DataTransfer;
using Selviria.IoM.AppFramework.BLE.Rx;
using Selviria.IoM.AppFramework.Core;
using Nito.AsyncEx;

namespace Selviria.IoM.AppFramework.BLE.Hardware.Driver;

internal sealed class BleCommandController : SafeDisposable, IBleCommandController
{
    /// <summary>
    /// Default per-call limit. The timer starts when Send is entered, so it covers the time spent
    /// queued behind other requests as well as the wait for the response.
    /// </summary>
    public static readonly TimeSpan DEFAULT_TIMEOUT = TimeSpan.FromSeconds(3);
    private readonly IDataChannel<BleFrame> channel;
    private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
    private readonly IDisposable inputSubscription;
    /// <summary>
    /// First-in, first-out list of requests: the first entry is the one written to the channel and
    /// the one the next response frame settles. It is always accessed under its own lock.
    /// </summary>
    private readonly List<InflightRequest> pendingRequests = new List<InflightRequest>();

    public TimeSpan Timeout { get; set; } = DEFAULT_TIMEOUT;

    public BleCommandController(IDataChannel<BleFrame> channel)
    {
        this.channel = channel;
        inputSubscription = channel.Input.Subscribe(new Observer<BleFrame>(OnIncoming));
    }

    public async Task Send(BleCommandRequest request, CancellationToken cancellationToken = default)
    {
        EnsureUndisposed();
        using CancellationTokenSource timeout = new CancellationTokenSource(Timeout);
        using CancellationTokenSource linked = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeout.Token, this.cancellation.Token);
        CancellationToken cancellation = linked.Token;
        var handle = new InflightRequest(request, cancellation);
        // Cancellation only settles the request's task; the finally block below removes it from
        // the queue and, if it was the one written, starts the next one.
        cancellation.Register(() => handle.Cancel(cancellation));

        bool isNext;
        lock (pendingRequests)
        {
            // Example: with A pending, B sees a non-empty list and is only queued. B is written
            // later, when A's Send finishes and finds B at the head.
            isNext = !pendingRequests.Any();
            pendingRequests.Add(handle);
        }

        if (isNext) await DoSend(handle).ConfigureAwait(false);

        try
        {
            await handle.Completion.ConfigureAwait(false);
        }
        catch (OperationCanceledException cancelled) when (timeout.IsCancellationRequested)
        {
            // Only a timeout becomes a TimeoutException. Cancellation by the caller or by Dispose
            // propagates as OperationCanceledException, and write or peripheral faults propagate
            // unchanged.
            throw new TimeoutException($"Sending {request.GetType().Name} timed out", cancelled);
        }
        finally
        {
            bool wasFirst;
            lock (pendingRequests)
            {
                // Only removing the head advances the queue. A request cancelled while still
                // queued just leaves, because the head is still waiting for its response.
                wasFirst = pendingRequests.FirstOrDefault() == handle;
                pendingRequests.Remove(handle);
            }
            // The next write starts without being awaited. DoSend settles that request's own task
            // on failure, so errors reach its Send caller.
            if (wasFirst && TryGetFirst(out InflightRequest next)) DoSend(next).Ignore();
        }
    }

    private void OnIncoming(BleFrame frame)
    {
        // Frames with other start marks are ignored, and a response that arrives with no pending
        // request is dropped.
        if (!IsResponseFrame(frame)) return;
        if (!TryGetFirst(out InflightRequest inflight)) return;

        CommandResponse responseType = ReadResponse(frame);
        switch (responseType)
        {
            case CommandResponse.SUCCESS:
                inflight.Complete();
                break;
            case CommandResponse.ERROR:
                inflight.Fault("The peripheral respond with an error", 1011);
                break;
            case CommandResponse.UNKNOWN:
            default:
                inflight.Fault($"The peripheral didn't respond with success or an error (was {BitConverter.ToString(frame.Payload.ToArray())})",
                               1011);
                break;
        }
    }

    private static bool IsResponseFrame(BleFrame frame)
    {
        return frame.StartMark == 80;
    }

    private static CommandResponse ReadResponse(BleFrame frame)
    {
        ReadOnlySpan<byte> data = frame.Payload.Span;
        // The whole payload must equal the expected byte sequence; any other payload, including an
        // empty one, is UNKNOWN.
        if (data.SequenceEqual(CommandFrame.SUCCESS)) return CommandResponse.SUCCESS;
        if (data.SequenceEqual(CommandFrame.ERROR)) return CommandResponse.ERROR;
        return CommandResponse.UNKNOWN;
    }

    private bool TryGetFirst([MaybeNullWhen(false)] out InflightRequest request)
    {
        lock (pendingRequests)
        {
            request = pendingRequests.FirstOrDefault();
            return request != null;
        }
    }

    private async Task DoSend(InflightRequest request)
    {
        CancellationToken cancellationToken = request.CancellationToken;
        try
        {
            var frame = new BleFrame(request.Command.ToFrame());
            await channel.Output.WriteAsync(frame, cancellationToken).ConfigureAwait(false);
        }
        catch (OperationCanceledException cancelled)
        {
            // A cancelled write settles the request as cancelled rather than faulted.
            request.Cancel(cancelled.CancellationToken);
        }
        catch (Exception ex)
        {
            request.Fault($"Failed to write command {request.Command}", 1004, ex);
        }
    }

    protected override void Dispose(bool disposing)
    {
        inputSubscription.Dispose();
        // Cancelling the controller-wide source fires every linked request token, so each pending
        // Send completes as cancelled; clearing the list then drops the handles.
        cancellation.Cancel();

        lock (pendingRequests)
        {
            pendingRequests.Clear();
        }
    }

    private enum CommandResponse : byte
    {
        SUCCESS = 0,
        ERROR = 1,
        UNKNOWN = 2
    }

    private sealed class InflightRequest
    {
        private readonly TaskCompletionSource<bool> completionSource;

        public BleCommandRequest Command { get; }

        public CancellationToken CancellationToken { get; }

        public Task Completion => completionSource.Task;

        public InflightRequest(BleCommandRequest command, CancellationToken cancellationToken)
        {
            Command = command;
            CancellationToken = cancellationToken;
            // Continuations run asynchronously so that an awaiting Send does not run inline on the
            // thread delivering the response frame. The TrySet calls let the first outcome win,
            // and later Complete, Cancel or Fault calls are ignored.
            completionSource = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        }

        public void Complete() => completionSource.TrySetResult(true);

        public void Cancel(CancellationToken cancellationToken = default) => completionSource.TrySetCanceled(cancellationToken);

        public void Fault(string message, int errorCode, Exception? innerException = null)
        {
            var ex = new WriteException(message, errorCode, innerException);
            completionSource.TrySetException(ex);
        }
    }
}
