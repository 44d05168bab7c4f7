using System;
using System.Threading;
using System.Threading.Tasks;

namespace Selviria.IoM.AppFramework.Core.Threading.Exchange
{
    /// <summary>
    /// Matches responses to pending requests; TryCompleteNext and TryFailNext settle the next
    /// pending one.
    /// </summary>
    public interface IRequestResponsePairController<in TRequest, TResponse> : IDisposable
    {
        /// <summary>
        ///     Determines how long we should wait for a response.
        /// </summary>
        TimeSpan Timeout { get; }

        /// <summary>
        ///     Sends the request and awaits the response.
        /// </summary>
        /// <param name="request">The request to send.</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken" />.</param>
        /// <returns>Returns the response value.</returns>
        /// <exception cref="CommunicationErrorException">The message could not be sent</exception>
        /// <exception cref="MessageExchangeException">Passthrough from <see cref="SendAction" /></exception>
        /// <exception cref="TimeoutException">Timeout has been exceeded</exception>
        Task<TResponse> Send(TRequest request, CancellationToken cancellationToken = default);

        /// <summary>
        ///     Tries to complete the next pending message with the given response.
        /// </summary>
        /// <param name="response">The response value.</param>
        /// <returns>Returns true if we had a pending request, false otherwise.</returns>
        bool TryCompleteNext(TResponse response);

        /// <summary>
        ///     Fails the next pending request with the given exception.
        /// </summary>
        /// <param name="exception">The exception to fail the request with.</param>
        /// <returns>Returns true, if we had a pending request; false otherwise.</returns>
        bool TryFailNext(Exception exception);
    }
}
