using System.Threading;
using System.Threading.Tasks;

namespace Selviria.IoM.AppFramework.Core.Threading.Exchange
{
    /// <summary>
    /// Contravariant in the request type only; the response arrives later through the given future
    /// instead of a return value.
    /// </summary>
    public interface IRequestDispatcher<in TRequest, TResponse>
    {
        /// <summary>
        ///     Sends the request.
        /// </summary>
        /// <param name="request">The request that should be sent.</param>
        /// <param name="futureResponse">The <see cref="FutureResponse{T}" /> to report </param>
        /// <param name="cancellationToken">A cancellation token for the operation.</param>
        /// <exception cref="CommunicationErrorException">The message could not be sent</exception>
        Task Send(TRequest request, FutureResponse<TResponse> futureResponse, CancellationToken cancellationToken = default);
    }
}
