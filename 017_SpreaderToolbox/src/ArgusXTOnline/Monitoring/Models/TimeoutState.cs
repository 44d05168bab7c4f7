/*
 * Timeout status and its event payload; TimeoutService begins at UNKNOWN and then alternates
 * between TIMEOUT and OK.
 */
using System;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Models
{
    public enum TimeoutState
    {
        UNKNOWN,
        TIMEOUT,
        OK
    }

    public class TimeoutEventArgs : EventArgs
    {
        public TimeoutEventArgs(TimeoutState state)
        {
            State = state;
        }

        public TimeoutState State { get; }
    }
}
