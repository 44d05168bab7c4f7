/*
 * Event data pairing a J1939 name with a byte address, both fixed at construction.
 */
using DalroDex;
using System;

namespace RalroRex
{
    public class NameAddressEventArgs : EventArgs
    {
        public J1939Name Name { get; }
        public byte Address { get; }

        public NameAddressEventArgs(J1939Name name, byte address)
        {
            Name = name;
            Address = address;
        }
    }
}
