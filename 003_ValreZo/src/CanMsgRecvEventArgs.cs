/*
 * Carries one CAN frame to CanMsgReceived handlers, either wrapping a given message or building
 * one from its parts.
 */
using System;
using DalroDex;

namespace ValreZo
{
    public class CanMsgRecvEventArgs : EventArgs
    {
        public CanMessage CanMsg { get; }

        public CanMsgRecvEventArgs(CanMessage msg)
        {
            CanMsg = msg;
        }

        public CanMsgRecvEventArgs(uint id, byte[] data, long timestamp, MessageProcessingPriority msgPrio)
        {
            // Both flags stay false here, and data still passes the setter's null and length
            // checks.
            CanMsg = new CanMessage
            {
                Identifier = id,
                Data = data,
                Timestamp = timestamp,
                ProcessingPriority = msgPrio
            };
        }
    }
}
