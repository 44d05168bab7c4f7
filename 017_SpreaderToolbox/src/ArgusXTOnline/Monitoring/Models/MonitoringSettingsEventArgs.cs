/*
 * Event payload carrying one OnlineMonitoringSettings value, a readonly struct that handlers can
 * read but not change.
 */
using System;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Models
{
    public class MonitoringSettingsEventArgs : EventArgs
    {
        public MonitoringSettingsEventArgs(OnlineMonitoringSettings settings)
        {
            Settings = settings;
        }

        public OnlineMonitoringSettings Settings { get; }
    }
}
