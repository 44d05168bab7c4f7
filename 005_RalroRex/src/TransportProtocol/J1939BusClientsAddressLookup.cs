/*
 * Resolves names and addresses against the client's BusClients map, reading it afresh on each
 * call. It throws KeyNotFoundException when no entry matches.
 */
using DalroDex;
using System.Collections.Generic;

namespace RalroRex.TransportProtocol
{
    public class J1939BusClientsAddressLookup : IClientAddressLookup
    {
        private readonly IJ1939Client client;
        public J1939BusClientsAddressLookup(IJ1939Client client)
        {
            this.client = client;
        }

        public J1939Name NameForAddress(byte address)
        {
            // Linear scan over the name-to-address map. If several names share this address, the
            // first one enumerated is returned.
            foreach (var b in client.BusClients)
            {
                if (b.Value == address)
                {
                    return b.Key;
                }
            }

            throw new KeyNotFoundException($"Unable to find a name for address {address}");
        }

        public byte AddressForName(J1939Name name)
        {
            // Direct key lookup by name, so no scan is needed in this direction.
            if (client.BusClients.TryGetValue(name, out var address))
            {
                return address;
            }

            throw new KeyNotFoundException($"Unable to find an address for name {name}");
        }
    }
}
