/*
 * Converts between UDS request objects and transport data. Requests become UdsRequestInformation,
 * and responses are parsed into an IResponse, optionally as a concrete type.
 */
using Zenvabex.API.Uds.RequestInterface.Responses;
using Zenvabex.API.Uds.Transport;

namespace Zenvabex.Uds
{
    public interface IUdsRequestResponseParser
    {
        T ParseData<T>(UdsRequestResponse data) where T : IResponse;

        IResponse ParseData(UdsRequestResponse data);

        UdsRequestInformation SerializeRequest(API.Uds.RequestInterface.Requests.IRequest request);
    }
}
