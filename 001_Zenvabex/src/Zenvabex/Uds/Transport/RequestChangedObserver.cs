/*
 * Raises DestAddressChanged with the old and new addresses whenever ProvideDestAddressChanged is
 * called.
 */
namespace Zenvabex.Uds.Transport
{
    using System;

    using Zenvabex.ISO15765overJ1939;
    using Zenvabex.API.Uds.Transport;

    public class RequestChangedObserver : IRequestChangedObserver
    {
        public event EventHandler<AddressChangedEventArgs> DestAddressChanged;

        public void ProvideDestAddressChanged(byte oldAddress, byte newAddress)
        {
            // With no subscribers, the null-conditional call does nothing.
            this.DestAddressChanged?.Invoke(this, new AddressChangedEventArgs(oldAddress, newAddress));
        }
    }
}
