/*
 * Creates the receive-side or the send-side multi-part message object for given J1939 address
 * information.
 */
using Zenvabex.API.J1939;

namespace Zenvabex.ISO15765overJ1939
{
    public interface IMultiPartMessageFactory
    {
        IMultiPartMessageToReceive CreateMultiPartMessageToReceive(J1939AddressInformation addressInformation);

        IMultiPartMessageToSend CreateMultiPartMessageToSend(J1939AddressInformation addressInformation);
    }
}
