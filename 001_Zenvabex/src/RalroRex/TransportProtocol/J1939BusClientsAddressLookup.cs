/*
 * Maps between J1939 names and bus addresses by scanning the network manager's current bus clients
 * in order and returning the first match. Nothing is cached, so each result reflects the manager's
 * list at call time. When no client matches, either lookup throws a RalroRexException that carries
 * a formatted message, the resource key and the searched value.
 */
using System.Collections.Generic;
using Zenvabex.API.J1939;
using Zenvabex.Exceptions.J1939;
using Zenvabex.Properties;

namespace RalroRex.TransportProtocol
{
    public class J1939BusClientsAddressLookup : IClientAddressLookup
    {
        private readonly IJ1939NetworkManager client;

        public J1939BusClientsAddressLookup( IJ1939NetworkManager client )
        {
            this.client = client;
        }

        public byte AddressForName( J1939Name name )
        {
            // If several clients share a name, the first one in enumeration order wins.
            foreach ( var busClient in client.BusClients )
            {
                if ( busClient.Name == name )
                {
                    return busClient.Address;
                }
            }
            throw new RalroRexException( string.Format( Resource.ErrorJ1939TransportUnableToFindAddressForName, name ),
                                           "ErrorJ1939TransportUnableToFindAddressForName",
                                           new List<object> { name } );
        }

        public J1939Name NameForAddress( byte address )
        {
            foreach ( var busClient in client.BusClients )
            {
                // An address that no bus client currently holds falls through to the exception
                // below.
                if ( busClient.Address == address )
                {
                    return busClient.Name;
                }
            }
            throw new RalroRexException(
                string.Format( Resource.ErrorJ1939TransportUnableToFindNameForAddress, address ),
                "ErrorJ1939TransportUnableToFindNameForAddress", new List<object> { address } );
        }
    }
}
