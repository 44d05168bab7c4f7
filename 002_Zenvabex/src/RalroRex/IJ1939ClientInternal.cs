/*
 * Extends the public J1939 client with an event that delivers received messages unbuffered.
 */
using Zenvabex.API.J1939;
using System;

namespace RalroRex
{
    public interface IJ1939ClientInternal : IJ1939Client, IDisposable
    {
        event EventHandler<J1939MessageRcvEventArgs> J1939MsgRcvUnbuffered;
    }
}
