using System;
using System.Collections.Generic;

namespace Zenvabex.API.J1939
{
    /// <summary>
    /// The object is used for the events containing an address and the complete name.
    /// </summary>
    public class AddressClaimDoneEventArgs : EventArgs
    {
        /// <summary>
        /// A list with all clients which address we were able to evaluate during this claim phase.
        /// </summary>
        public List<J1939ClientInfo> BusClients { get; private set; }
        /// <summary>
        /// The source address used for J1939 messages.
        /// </summary>
        public byte Address { get; private set; }
        /// <summary>
        /// The name of the J1939 client.
        /// </summary>
        public J1939Name Name { get; private set; }

        /// <summary>
        /// Both busClients and name are required; the address may be any byte.
        /// </summary>
        public AddressClaimDoneEventArgs(List<J1939ClientInfo> busClients, J1939Name name, byte address)
        {
            if (busClients == null)
                throw new ArgumentNullException("busClients");

            if (name == null)
                throw new ArgumentNullException("name");

            Address = address;
            Name = name;
            // The list is copied so later changes to the caller's list do not alter the event
            // arguments; the J1939ClientInfo items themselves are shared.
            BusClients = new List<J1939ClientInfo>(busClients);
        }
    }
}
