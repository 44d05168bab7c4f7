using System;
using System.Threading.Tasks;

namespace Zenvabex.API.Uds.Transport
{
    public interface IUdsTransport : IDisposable
    {
        /// <summary>
        /// Do not wait on response from destination.
        /// </summary>
        /// <param name="udsRequestInfo"></param>
        /// <returns></returns>
        Task FireAndForgetAsync(UdsRequestInformation udsRequestInfo, bool msgProcessingDelay = true);

        /// <summary>
        /// Sends a request and waits for the response, unlike FireAndForgetAsync.
        /// </summary>
        Task<UdsRequestResponse> RequestDataAsync(UdsRequestInformation udsRequestInfo);

        /// <summary>
        /// Use to change dst address in acordance with changes of a address claim procedure.
        /// </summary>
        /// <param name="oldAddress"></param>
        /// <param name="newAddress"></param>
        void ChangeRequestClientInformation(byte oldAddress, byte newAddress);
    }
}
