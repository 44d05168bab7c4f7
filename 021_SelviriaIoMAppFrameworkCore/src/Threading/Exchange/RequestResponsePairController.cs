using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Selviria.IoM.AppFramework.Core.Threading.Exchange
{
    /// <summary>
    /// Sends requests through a dispatcher and pairs the responses with the pending requests in
    /// the order the requests were sent.
    /// </summary>
    public sealed class RequestResponsePairController<TRequest, TResponse> : SafeDisposable, IRequestResponsePairController<TRequest, TResponse>
    {
        private readonly IRequestDispatcher<TRequest, TResponse> dispatcher;
        private readonly LinkedList<FutureResponse<TResponse>> pending = new();

        public RequestResponsePairController(IRequestDispatcher<TRequest, TResponse> dispatcher, TimeSpan timeout)
        {
            this.dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
            Timeout = timeout;
        }

        public TimeSpan Timeout { get; }

        public async Task<TResponse> Send(TRequest request, CancellationToken cancellationToken = default)
        {
            EnsureUndisposed();

            // The timeout covers both dispatching and waiting for the response.
            using var timeoutSource = new CancellationTokenSource(Timeout);
            using var linkedSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutSource.Token);
            using var response = new FutureResponse<TResponse>(linkedSource);

            // Queued before sending, so a response that arrives at once finds its request.
            LinkedListNode<FutureResponse<TResponse>> node;
            // Added under the lock, because TakeNext may run on the dispatcher's thread at the
            // same moment.
            lock (pending)
            {
                node = pending.AddLast(response);
            }

            try
            {
                await dispatcher.Send(request, response, linkedSource.Token).ConfigureAwait(false);
                return await response.Completion.ConfigureAwait(false);
            }
            catch (OperationCanceledException exception) when (timeoutSource.IsCancellationRequested && !cancellationToken.IsCancellationRequested)
            {
                // Only the timeout maps to TimeoutException. A cancellation by the caller
                // propagates as OperationCanceledException, even if the timeout has also fired.
                throw new TimeoutException($"No response to {request} within {Timeout}", exception);
            }
            finally
            {
                lock (pending)
                {
                    // List is null once TakeNext has already taken the node to deliver a response.
                    // Removing it again would throw InvalidOperationException.
                    if (node.List != null)
                    {
                        pending.Remove(node);
                    }
                }
            }
        }

        /// <summary>
        /// Responses are matched by position only: the oldest pending request gets the next
        /// response. Returns false when none is pending, or when Complete returns false.
        /// </summary>
        public bool TryCompleteNext(TResponse response) => TakeNext()?.Complete(response) ?? false;

        public bool TryFailNext(Exception exception) => TakeNext()?.Fail(exception) ?? false;

        private FutureResponse<TResponse>? TakeNext()
        {
            lock (pending)
            {
                var first = pending.First;
                if (first == null)
                {
                    return null;
                }

                // The node is removed inside the lock, so no two callers can take the same pending
                // request.
                pending.RemoveFirst();
                return first.Value;
            }
        }

        /// <summary>
        /// Fails every pending request, as no response can reach them any more.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // On the finalizer path, pending requests are left as they are.
            if (!disposing)
            {
                return;
            }

            // Loops until nothing is pending. Each request gets its own exception instance.
            while (TryFailNext(new ObjectDisposedException(GetType().FullName)))
            {
            }
        }
    }
}
