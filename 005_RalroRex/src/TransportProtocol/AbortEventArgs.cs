using System;

namespace RalroRex.TransportProtocol
{
    /// <summary>
    /// Indicates a connection abortion
    /// </summary>
    public class AbortEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the reason.
        /// </summary>
        public string Reason { get; private set; }

        /// <summary>
        /// Gets the source address.
        /// </summary>
        public byte SrcAddress { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AbortEventArgs"/> class.
        /// </summary>
        /// <param name="reason">The reason.</param>
        /// <param name="srcAddress">The source address.</param>
        public AbortEventArgs(string reason, byte srcAddress)
        {
            // Reason is free text; IncomingConnection passes the abort reason name, e.g.
            // "TIMEOUT", and the remote peer's address.
            Reason = reason;
            SrcAddress = srcAddress;
        }
    }
}
