using SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Models;
using SpreaderToolbox.ArgusXTOnline.Dataflow;

namespace SpreaderToolbox.ArgusXTOnline.Alarm.Services;

/// <summary>
/// Shows the current alarm to the user and raises the acknowledgement when it is confirmed.
/// </summary>
public interface IAlarmDisplayService : IAlarmAcknowledging, ISink<AnomalyEventArgs>
{
}
