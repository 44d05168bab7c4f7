/*
 * Transforms anomaly events and active-diary changes into anomaly events. It raises
 * CurrentAlarmChanged and exposes the last hard alarm together with a nullable time for it.
 */
using System;
using SpreaderToolbox.ArgusXTOnline.ActiveDiary.Models;
using SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Models;
using SpreaderToolbox.ArgusXTOnline.Dataflow;

namespace SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Services;

public interface IOverallAnomalyService : IAnomalyDetector, 
    ITransform<AnomalyEventArgs, AnomalyEventArgs>,
    ITransform<ActiveDiaryEventArgs, AnomalyEventArgs>
{
    #region Events

    event EventHandler<AnomalyEventArgs> CurrentAlarmChanged;

    #endregion

    #region Properties

    AnomalyAlarm LastHardAlarm { get; }

    DateTimeOffset? LastHardAlarmAt { get; }

    #endregion
}
