/*
 * Gives OpenConnections its open and close steps for outgoing connections. Opening builds a new
 * connection through the factory, and closing disposes it.
 */
using Zenvabex.API.J1939;

namespace RalroRex.TransportProtocol
{
    internal sealed class OutgoingConnectionLifecycle : IConnectionLifecycle<IOutgoingConnection>
    {
        private readonly ITpConnectionFactory tpConnectionFactory;
        private readonly J1939TransportProtocolClient client;

        public OutgoingConnectionLifecycle(ITpConnectionFactory tpConnectionFactory, J1939TransportProtocolClient client)
        {
            this.tpConnectionFactory = tpConnectionFactory;
            this.client = client;
        }

        /// <summary>
        /// Reads the client's packet count at each open, so a changed value affects only
        /// connections opened later.
        /// </summary>
        public IOutgoingConnection Open(J1939Name name) => tpConnectionFactory.CreateOutgoingConnection(name, client.MaxPacketCountPerCts);

        public void Close(IOutgoingConnection connection) => connection.Dispose();
    }
}
