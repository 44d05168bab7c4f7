/*
 * Read-only view of a detector's current anomaly level and current alarm.
 */
using SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Models;
using SpreaderToolbox.ArgusXTOnline.Communication.Models;

namespace SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Services;

public interface IAnomalyDetector
{
    #region Properties

    AnomalyValue CurrentAnomaly { get; }

    AnomalyAlarm CurrentAlarm { get; }

    #endregion
}
