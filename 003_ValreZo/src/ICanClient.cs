/*
 * Defines a CAN client: Init reports its outcome as an INIT_RESULT, frames are sent from an
 * identifier and data or as a CanMessage, and incoming frames arrive through CanMsgReceived.
 */
using System;
using DalroDex;

namespace ValreZo
{
    public enum INIT_RESULT
    {
        OK,
        NO_PCAN_FOUND,
        PCAN_ALREADY_IN_USE,
        CANT_START_RECV_THREAD,
        PCAN_ERROR,
        UNKNOWN_ERROR
    }

    public interface ICanClient
    {
        event EventHandler<CanMsgRecvEventArgs> CanMsgReceived;

        bool VerboseLogging { get; set; }

        INIT_RESULT Init();
        
        void Deinit();
        
        bool SetInterFrameDelay(uint delayInMs);
        
        bool SendMsg(uint extId, byte[] data, MessageProcessingPriority messageProcessingPriority);
        
        bool SendMsg(CanMessage msg);
    }
}
