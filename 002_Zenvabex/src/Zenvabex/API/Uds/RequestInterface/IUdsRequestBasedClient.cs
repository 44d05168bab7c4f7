using System.Threading.Tasks;
using Zenvabex.API.Uds.RequestInterface.Requests;
using Zenvabex.API.Uds.RequestInterface.Responses;

namespace Zenvabex.API.Uds.RequestInterface
{
    /// <summary>
    /// Sends UDS requests either without waiting or while awaiting a response typed by the caller.
    /// </summary>
    public interface IUdsRequestBasedClient
    {
        /// <summary>
        /// Sends a request to the ld connection without waiting for a response.
        /// </summary>
        /// <param name="request">A UDS request.</param>
        Task FireAndForgetAsync(IRequest request, bool msgProcessingDelay = true);

        /// <summary>
        /// Sends a request to the ld connection and waits for the response.
        /// </summary>
        /// <param name="request">A UDS request.</param>
        Task<IResponse> SendRequestAsync(IRequest request);

        /// <summary>
        /// Sends a request to the ld connection and waits for the response.
        /// </summary>
        /// <param name="request">A UDS request.</param>
        Task<T> SendRequestAsync<T>(IRequest request) where T : IResponse;
    }
}
