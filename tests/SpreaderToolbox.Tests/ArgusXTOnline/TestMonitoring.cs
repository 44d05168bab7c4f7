using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Services;

namespace SpreaderToolbox.Tests.ArgusXTOnline;

/// <summary>
/// The monitoring settings as the user set them, and a connected spreader.
/// </summary>
internal sealed class TestMonitoring : IOnlineMonitoringService
{
    /// <summary>
    /// Neither event but SettingsChanged is ever raised, and the state always stays
    /// MONITORING_ACTIVE.
    /// </summary>
    public event EventHandler<MonitoringStateEventArgs> StateChanged;
    public event EventHandler<MonitoringSettingsEventArgs> SettingsChanged;
    public MonitoringState State => MonitoringState.MONITORING_ACTIVE;
    public OnlineMonitoringSettings Settings { get; private set; } = OnlineMonitoringSettings.Default;

    /// <summary>
    /// SettingsChanged is raised synchronously and the returned task is already complete, so
    /// subscribers have the new settings even when the caller does not await.
    /// </summary>
    public Task UpdateSettings(OnlineMonitoringSettings settings)
    {
        Settings = settings;
        SettingsChanged?.Invoke(this, new MonitoringSettingsEventArgs(settings));
        return Task.CompletedTask;
    }
}
