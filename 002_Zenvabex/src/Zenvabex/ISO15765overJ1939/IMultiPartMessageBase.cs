/*
 * Shared part of multi-part messages in either direction: the address information, the J1939
 * message and a Timeout event.
 */
using Zenvabex.API.J1939;
using System;

namespace Zenvabex.ISO15765overJ1939
{
    public interface IMultiPartMessageBase : IDisposable
    {
        event EventHandler<EventArgs> Timeout;

        J1939AddressInformation MessageAddressInformation { get; }

        J1939Message GetJ1939Message();
    }
}
