using Zenvabex.API.J1939;
using System.Collections.Generic;

namespace RalroRex.TransportProtocol.Messages
{
    /// <summary>
    /// A transport message that can be read from, or turned into, a J1939 message.
    /// </summary>
    public interface ITypedMessage
    {
        /// <summary>
        /// Reads the J1939 message type specific data.
        /// </summary>
        /// <param name="data"></param>
        void Read(IReadOnlyList<byte> data);

        J1939Message ToJ1939Message();
    }
}
