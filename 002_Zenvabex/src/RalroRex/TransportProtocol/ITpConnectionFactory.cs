/*
 * Builds incoming and outgoing transport-protocol connections for a peer name, given the packet
 * count per clear-to-send.
 */
using Zenvabex.API.J1939;

namespace RalroRex.TransportProtocol
{
    public interface ITpConnectionFactory
    {
        IIncomingConnection CreateIncomingConnection(J1939Name destinationName, byte acceptedPacketCountPerCts);

        IOutgoingConnection CreateOutgoingConnection(J1939Name destinationName, byte maxPacketCountPerCts);
    }
}
