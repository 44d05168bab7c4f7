using System;
using System.Collections.Generic;
using System.Linq;
using Selviria.IoM.AppFramework.Core.Logging;
using SpreaderToolbox.ArgusXTOnline.ActiveDiary.Models;
using SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Models;
using SpreaderToolbox.ArgusXTOnline.Communication.Models;
using SpreaderToolbox.ArgusXTOnline.Extensions;
using SpreaderToolbox.DependencyServices.StateServiceInterface;

namespace SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Services;

/// <summary>
/// Combines the alarms of all anomaly detectors into one: the most severe anomaly counts, an alarm
/// message of any detector is shown, and a quality test is recommended when any detector recommends
/// it. The time of the last alarm with a message (a hard alarm) is kept in the diary.
/// </summary>
public class OverallAnomalyService : IOverallAnomalyService
{
    #region Fields

    private readonly IAnomalyDetector[] _detectors;
    private readonly IDiaryAccessor _diaryAccessor;
    private readonly TaggedLogger _logger;

    private AnomalyAlarm _currentAlarm = AnomalyAlarm.None();

    #endregion

    #region Constructor

    public OverallAnomalyService(IEnumerable<IAnomalyDetector> detectors, IDiaryAccessor diaryAccessor, IIoMLogger logger)
    {
        _detectors = detectors.ToArray();
        _diaryAccessor = diaryAccessor;
        _logger = logger.WithTag(ArgusXTOnlineFeature.LOGTAG);
        LastHardAlarmAt = _diaryAccessor.GetXtStateSafe()?.LastAnomalyAt;
    }

    #endregion

    #region Events

    public event EventHandler<AnomalyEventArgs> CurrentAlarmChanged;

    #endregion

    #region Properties

    public AnomalyValue CurrentAnomaly => CurrentAlarm.Anomaly;

    public AnomalyAlarm CurrentAlarm
    {
        get => _currentAlarm;
        private set
        {
            if (_currentAlarm == value)
            {
                return;
            }

            _currentAlarm = value;
            _logger.Information($"Overall anomaly changed to {value}");

            if (value.Message != AlarmMessageValue.NONE)
            {
                LastHardAlarm = value;
                LastHardAlarmAt = value.CreatedAt;
                _diaryAccessor.TryStoreLastAnomalyAt(value.CreatedAt);
            }

            CurrentAlarmChanged?.Invoke(this, new AnomalyEventArgs(value));
        }
    }

    public AnomalyAlarm LastHardAlarm { get; private set; }

    public DateTimeOffset? LastHardAlarmAt { get; private set; }

    #endregion

    #region Methods

    public AnomalyEventArgs Transform(AnomalyEventArgs input)
    {
        CurrentAlarm = Combine();
        return new AnomalyEventArgs(CurrentAlarm);
    }

    /// <summary>
    /// The detectors have reset for the new diary; the last hard alarm is the one of that diary.
    /// </summary>
    public AnomalyEventArgs Transform(ActiveDiaryEventArgs input)
    {
        LastHardAlarm = null;
        LastHardAlarmAt = _diaryAccessor.GetXtStateSafe()?.LastAnomalyAt;
        CurrentAlarm = Combine();
        return new AnomalyEventArgs(CurrentAlarm);
    }

    private AnomalyAlarm Combine()
    {
        var alarms = _detectors.Select(d => d.CurrentAlarm).ToArray();
        var anomaly = alarms.Select(a => a.Anomaly).OrderBy(Severity).LastOrDefault();
        var message = alarms.Select(a => a.Message).FirstOrDefault(m => m != AlarmMessageValue.NONE, AlarmMessageValue.NONE);
        var recommend = alarms.Any(a => a.RecommendSpreadQualityTest);
        return new AnomalyAlarm(anomaly, message, recommend);
    }

    /// <summary>
    /// INACTIVE ranks below NONE: an inactive detector never outweighs an active one.
    /// </summary>
    private static int Severity(AnomalyValue anomaly) => anomaly switch
    {
        AnomalyValue.INACTIVE => 0,
        AnomalyValue.NONE => 1,
        AnomalyValue.TEMPORARY => 2,
        _ => 3
    };

    #endregion
}
