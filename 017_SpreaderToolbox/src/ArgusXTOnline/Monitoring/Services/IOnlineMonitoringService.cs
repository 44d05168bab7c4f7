/*
 * Exposes the monitoring state and current settings, with events for changes to each.
 * UpdateSettings is asynchronous, so callers should await it before relying on Settings.
 */
using System.Threading.Tasks;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Services
{
    public interface IOnlineMonitoringService
    {
        event System.EventHandler<MonitoringStateEventArgs> StateChanged;
        event System.EventHandler<MonitoringSettingsEventArgs> SettingsChanged;

        MonitoringState State { get; }
        OnlineMonitoringSettings Settings { get; }

        Task UpdateSettings(OnlineMonitoringSettings settings);
    }
}
