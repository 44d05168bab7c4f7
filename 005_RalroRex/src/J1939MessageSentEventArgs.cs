/*
 * Reports the outcome of sending a J1939 message: the message itself, a success flag and, when
 * sending failed, the connection abort reason.
 */
using static RalroRex.TransportProtocol.ConnectionManagement;
using System;

namespace RalroRex
{
    public class J1939MessageSentEventArgs : EventArgs
    {
        public J1939Message Message { get; }
        public bool Successful { get; }
        public ConnectionAbortReason AbortReason { get; }

        /// <summary>
        /// On success AbortReason keeps its default enum value, so handlers should check Successful
        /// before reading it.
        /// </summary>
        public J1939MessageSentEventArgs(J1939Message message)
        {
            Message = message;
            Successful = true;
        }

        public J1939MessageSentEventArgs(J1939Message message, ConnectionAbortReason abortReason)
        {
            Message = message;
            AbortReason = abortReason;
            Successful = false;
        }
    }
}
