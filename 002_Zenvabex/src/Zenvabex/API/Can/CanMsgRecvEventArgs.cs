using System;

namespace Zenvabex.API.Can
{
    public class CanMsgRecvEventArgs: EventArgs
	{
		/// <summary>
		/// The can message.
		/// </summary>
		public CanMessage CanMsg { get; private set; }

        /// <summary>
        /// Create the args using a can message.
        /// </summary>
        public CanMsgRecvEventArgs(CanMessage msg)
        {
            // copy the message, the direct reference must not be shared to prevent that several features can 
            // access the same simple data array
            CanMsg = new CanMessage(msg);
        }

        /// <summary>
        /// Create the args using values and not an actual can message.
        /// </summary>
        public CanMsgRecvEventArgs(uint id, byte[] data, TimeSpan timestamp)
        {
            // Both the id and the timestamp are taken as given; data must be non-null, and its
            // bytes are copied into a new array.
            CanMsg = new CanMessage() { Identifier = id, Data = new byte[data.Length], Timestamp = timestamp };

            //(Buffer.BlockCopy is also working with a byte Array)
            Buffer.BlockCopy(data, 0, CanMsg.Data, 0, data.Length);
        }
    }
}
