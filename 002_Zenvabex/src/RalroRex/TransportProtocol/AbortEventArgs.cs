using System;

namespace RalroRex.TransportProtocol
{
    /// <summary>
    /// A transport protocol connection with SrcAddress that was aborted, and why.
    /// </summary>
    public class AbortEventArgs : EventArgs
    {
        public AbortEventArgs(string reason, byte srcAddress)
        {
            Reason = reason;
            SrcAddress = srcAddress;
        }

        public string Reason { get; }

        public byte SrcAddress { get; }
    }
}
