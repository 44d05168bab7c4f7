using System;

namespace Zenvabex.Uds.Transport
{
    /// <summary>
    /// A destination address that moved from OldAddress to NewAddress.
    /// </summary>
    public class AddressChangedEventArgs : EventArgs
    {
        public AddressChangedEventArgs(byte oldAddress, byte newAddress)
        {
            OldAddress = oldAddress;
            NewAddress = newAddress;
        }

        public byte OldAddress { get; }

        public byte NewAddress { get; }
    }
}
