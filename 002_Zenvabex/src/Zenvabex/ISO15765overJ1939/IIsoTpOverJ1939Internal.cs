/*
 * Extends the public ISO-TP-over-J1939 interface with unbuffered events for internal listeners.
 * They cover first frames, raw J1939 messages and frames with a wrong sequence number.
 */
using Zenvabex.API.ISO15765overJ1939;
using Zenvabex.API.J1939;
using System;

namespace Zenvabex.ISO15765overJ1939
{
    /// <summary>
    /// Internal interface for the IsoTp OverJ1939 implementation.
    /// </summary>
    public interface IIsoTpOverJ1939Internal :  IIsoTpOverJ1939, IDisposable
    {
        event EventHandler<DataReceivedFromClientEventArgs> FirstFrameReceivedUnbuffered;
        event EventHandler<J1939Message> J1939MsgRcvUnbuffered;
        event EventHandler<DataReceivedFromClientEventArgs> SequenceNumberWrongUnbuffered;
    }
}
