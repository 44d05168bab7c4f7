/*
 * Event payload carrying the timeout state passed in when the event was raised.
 */
using System;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Models
{
    public class TimeoutEventArgs : EventArgs
    {
        public TimeoutEventArgs(TimeoutState state)
        {
            State = state;
        }

        public TimeoutState State { get; }
    }
}
