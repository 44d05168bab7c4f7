/*
 * Event payload carrying the online monitoring status handed over when the status changed.
 */
using System;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Models
{
    public class OnlineMonitoringStatusChangedEventArgs : EventArgs
    {
        public OnlineMonitoringStatusChangedEventArgs(OnlineMonitoringStatus status)
        {
            Status = status;
        }

        public OnlineMonitoringStatus Status { get; }
    }
}
