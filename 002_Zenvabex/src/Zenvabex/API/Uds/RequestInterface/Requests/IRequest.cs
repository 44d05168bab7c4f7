using System;
using Zenvabex.API.Uds.RequestInterface.Responses;

namespace Zenvabex.API.Uds.RequestInterface.Requests
{
    /// <summary>
    /// Interface for a BasicDataTypes.Uds request.
    /// </summary>
    public interface IRequest: IResponse
    {
        /// <summary>
        /// Holds the timeout time for this request.
        /// </summary>
        TimeSpan P2Timeout { get; }

        /// <summary>
        /// Holds the extended timeout time for this request.
        /// </summary>
        TimeSpan P2TimeoutExtended { get; }

        /// <summary>
        /// The priority.
        /// </summary>
        byte Prio { get; }
    }
}
