/*
 * Event payload wrapping one MonitoringState; the status service receives it on StateChanged but
 * re-reads the service's State instead.
 */
using System;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Models
{
    public class MonitoringStateEventArgs : EventArgs
    {
        public MonitoringStateEventArgs(MonitoringState state)
        {
            State = state;
        }

        public MonitoringState State { get; }
    }
}
