/*
 * Holds one block of J1939 messages to send, with its StMin and block size fixed at construction.
 * The list starts empty, and the caller sets LastBlock.
 */
using Zenvabex.API.J1939;
using System.Collections.Generic;

namespace Zenvabex.ISO15765overJ1939
{
    public class MessageBlockToSend
    {
        public MessageBlockToSend(byte stMin, byte blockSize)
        {
            BlockSize = blockSize;
            StMin = stMin;
            Messages = new List<J1939Message>();
        }

        public byte BlockSize { get; private set; }

        public byte StMin { get; }

        public List<J1939Message> Messages { get; private set; }

        public bool LastBlock { get; set; }
    }
}
