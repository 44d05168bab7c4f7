/*
 * Creates and tears down incoming transport-protocol connections for the client. Open asks the
 * factory for a connection sized by the client's current accepted packets per CTS. It then wires
 * the connection's completion and abort events to the client's handlers. Close unwires those same
 * two handlers before disposing the connection.
 */
using Zenvabex.API.J1939;

namespace RalroRex.TransportProtocol
{
    internal sealed class IncomingConnectionLifecycle : IConnectionLifecycle<IIncomingConnection>
    {
        private readonly J1939TransportProtocolClient client;
        private readonly ITpConnectionFactory tpConnectionFactory;

        public IncomingConnectionLifecycle( ITpConnectionFactory tpConnectionFactory,
                                            J1939TransportProtocolClient client )
        {
            this.tpConnectionFactory = tpConnectionFactory;
            this.client = client;
        }

        public IIncomingConnection Open( J1939Name name )
        {
            // The packet count is passed by value at open time, so a later change to
            // AcceptedPacketCountPerCts affects only connections opened afterwards.
            var connection = tpConnectionFactory.CreateIncomingConnection( name, client.AcceptedPacketCountPerCts );
            connection.CompletelyReceived += client.OnIncomingMessageCompletelyReceived;
            connection.ConnectionAborted += client.OnIncomingConnectionAborted;
            return connection;
        }

        public void Close( IIncomingConnection connection )
        {
            connection.CompletelyReceived -= client.OnIncomingMessageCompletelyReceived;
            connection.ConnectionAborted -= client.OnIncomingConnectionAborted;
            connection.Dispose();
        }
    }
}
