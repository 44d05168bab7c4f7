/*
 * Holds the logger, client, address lookup and network manager once and passes them to every
 * connection it builds. Each call returns a new connection for one destination name and packet
 * count.
 */
using Zenvabex.API.J1939;
using Zenvabex.API.Logging;

namespace RalroRex.TransportProtocol
{
    public class TpConnectionFactory : ITpConnectionFactory
    {
        private IClientAddressLookup addressLookup;
        private IJ1939BaseClient client;
        private IJ1939NetworkManager j1939NetworkManager;
        private ILogger logger;

        public TpConnectionFactory(ILogger logger, IJ1939BaseClient client, IClientAddressLookup addressLookup, IJ1939NetworkManager j1939NetworkManager)
        {
            this.logger = logger;
            this.client = client;
            this.addressLookup = addressLookup;
            this.j1939NetworkManager = j1939NetworkManager;
        }

        public IIncomingConnection CreateIncomingConnection(J1939Name destinationName, byte acceptedPacketCountPerCts) =>
            new IncomingConnection(logger, client, addressLookup, destinationName, acceptedPacketCountPerCts, j1939NetworkManager);

        /// <summary>
        /// An outgoing connection throws ArgumentException for a packet count of 0, and that
        /// exception passes through this call unchanged.
        /// </summary>
        public IOutgoingConnection CreateOutgoingConnection(J1939Name destinationName, byte maxPacketCountPerCts) =>
            new OutgoingConnection(logger, client, addressLookup, destinationName, maxPacketCountPerCts, j1939NetworkManager);
    }
}
