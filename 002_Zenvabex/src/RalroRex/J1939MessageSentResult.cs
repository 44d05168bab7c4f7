using RalroRex.TransportProtocol;

namespace RalroRex
{
    /// <summary>
    /// Outcome of sending a J1939 message: sent, or the reason the transport protocol connection
    /// was aborted.
    /// </summary>
    public class J1939MessageSentResult
    {
        public J1939MessageSentResult()
        {
        }

        public J1939MessageSentResult(ConnectionManagement.ConnectionAbortReason abortReason)
        {
            AbortReason = abortReason;
        }

        public ConnectionManagement.ConnectionAbortReason? AbortReason { get; }

        public bool IsSent => !AbortReason.HasValue;
    }
}
