/*
 * Receiving side of a transport-protocol session. It is fed request-to-send, data packets and
 * aborts, and reports a reassembled message or an abort through its events.
 */
using Zenvabex.API.J1939;
using System;
using System.Threading.Tasks;

namespace RalroRex.TransportProtocol
{
    public interface IIncomingConnection : IDisposable
    {
        event EventHandler<J1939Message> CompletelyReceived;

        event EventHandler<AbortEventArgs> ConnectionAborted;

        void ConnectionAbortReceived(J1939Message message);

        Task DataTransferMessageReceivedAsync(J1939Message message);

        Task RequestToSendReceivedAsync(J1939Message message);
    }
}
