/*
 * Creates an IUdsRequest for a given request information, tied to an observer of destination
 * address changes.
 */
using Zenvabex.API.Uds.Transport;

namespace Zenvabex.Uds.Transport
{
    public interface IUdsTransportRequestFactory
    {
        IUdsRequest GetUdsTransportRequestInstance(UdsRequestInformation udsRequestInfo, IRequestChangedObserver requestChangedObserver);
    }
}
