/*
 * Sending side of a transport-protocol session. RequestToSendAsync starts a transfer and yields
 * its result, while the peer's clear-to-send, acknowledge and abort replies are fed in.
 */
using Zenvabex.API.J1939;
using System;
using System.Threading.Tasks;

namespace RalroRex.TransportProtocol
{
    public interface IOutgoingConnection : IDisposable
    {
        Task ClearToSendReceivedAsync(J1939Message message);

        void ConnectionAbortReceived(J1939Message message);

        Task EndOfMessageAcknowledgeReceivedAsync(J1939Message message);

        Task<J1939MessageSentResult> RequestToSendAsync(J1939Message message);
    }
}
