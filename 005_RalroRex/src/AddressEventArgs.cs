using System;

namespace RalroRex
{
    /// <summary>
    /// Carries a single bus address to event handlers; the value is fixed at construction.
    /// </summary>
    public class AddressEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the address.
        /// </summary>
        public byte Address { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AddressEventArgs"/> class.
        /// </summary>
        /// <param name="address">The address.</param>
        public AddressEventArgs(byte address)
        {
            Address = address;
        }
    }
}
