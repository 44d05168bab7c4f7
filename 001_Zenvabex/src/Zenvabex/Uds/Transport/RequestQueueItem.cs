/*
 * Holds a UDS request's information together with the asynchronous function that takes such
 * information; the function is fixed at construction, while the information stays replaceable.
 */
namespace Zenvabex.Uds.Transport
{
    using System;
    using System.Threading.Tasks;

    using Zenvabex.API.Logging;
    using Zenvabex.API.Uds;
    using Zenvabex.API.Uds.RequestInterface;
    using Zenvabex.API.Uds.RequestInterface.Requests;
    using Zenvabex.API.Uds.RequestInterface.Responses;
    using Zenvabex.API.Uds.Transport;
    using Zenvabex.Exceptions.Uds;
    using Zenvabex.ISO15765overJ1939;

    public class RequestQueueItem
    {
        public RequestQueueItem(UdsRequestInformation udsRequestInfo, Func<UdsRequestInformation, Task> requestFunction)
        {
            this.RequestFunction = requestFunction;
            this.UdsRequestInfo = udsRequestInfo;
        }

        public Func<UdsRequestInformation, Task> RequestFunction { get; private set; }

        /// <summary>
        /// The public setter lets the information be swapped after construction without changing
        /// the function.
        /// </summary>
        public UdsRequestInformation UdsRequestInfo { get; set; }
    }
}
