/*
 * Carries the result of an address claim to event handlers: the claimed address, the J1939 name,
 * and a snapshot of the known bus clients.
 */
using DalroDex;
using System;
using System.Collections.Generic;

namespace RalroRex
{
    public class AddressClaimDoneEventArgs : EventArgs
    {
        #region Public Properties

        public byte Address { get; }
        public Dictionary<J1939Name, byte> BusClients { get; }
        public J1939Name Name { get; }

        #endregion Public Properties

        #region Public Constructors

        public AddressClaimDoneEventArgs(Dictionary<J1939Name, byte> busClients, J1939Name name, byte address)
        {
            Address = address;
            Name = name;
            // The dictionary is copied here, so later changes to the caller's map do not show up
            // in this event's BusClients.
            BusClients = new Dictionary<J1939Name, byte>(busClients);
        }

        #endregion Public Constructors
    }
}
