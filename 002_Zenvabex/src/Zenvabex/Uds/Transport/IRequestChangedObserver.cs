/*
 * Relays destination address changes. ProvideDestAddressChanged takes the old and new address, and
 * DestAddressChanged announces them.
 */
using System;

namespace Zenvabex.Uds.Transport
{
    public interface IRequestChangedObserver
    {
        event EventHandler<AddressChangedEventArgs> DestAddressChanged;

        void ProvideDestAddressChanged(byte oldAddress, byte newAddress);
    }
}
