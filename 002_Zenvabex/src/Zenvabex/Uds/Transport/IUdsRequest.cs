using Zenvabex.API.Uds.Transport;
using System;
using System.Threading.Tasks;

namespace Zenvabex.Uds.Transport
{
    /// <summary>
    /// Handles a request. Logic for the Request/Responses.
    /// </summary>
    public interface IUdsRequest : IDisposable
    {
        /// <summary>
        /// The address information a response must match to be accepted for this request.
        /// </summary>
        UdsResponseAddressInformation UdsResponseAddressInformation { get; }

        Task<UdsRequestResponse> RequestDataAsync();
    }
}
