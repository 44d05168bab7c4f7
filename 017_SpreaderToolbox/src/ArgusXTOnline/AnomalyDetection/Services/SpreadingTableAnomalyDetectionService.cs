using System;
using System.Linq;
using Selviria.IoM.AppFramework.Core.Logging;
using SpreaderToolbox.ArgusXTOnline.ActiveDiary.Models;
using SpreaderToolbox.ArgusXTOnline.Alarm.Models;
using SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Models;
using SpreaderToolbox.ArgusXTOnline.Communication.Models;
using SpreaderToolbox.ArgusXTOnline.Communication.Services;
using SpreaderToolbox.ArgusXTOnline.Extensions;
using SpreaderToolbox.ArgusXTOnline.MobileTest.Models;
using SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Models;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Services;
using SpreaderToolbox.ArgusXTOnline.TramLineDetection.Models;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Models.Intern.ArgusXt;

namespace SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Services
{
    /// <summary>
    /// This service compares the median of the latest tram lines with the spread quality references of
    /// the diary (spreading table, probe, EasyCheck, mobile test kit).
    /// Once enough tram lines are stored, the newest reference within the reference radius around the
    /// median decides: a reference of insufficient quality is a permanent anomaly and raises the spread
    /// pattern alarm, one of sufficient quality clears it. Without a reference in the radius the pattern
    /// is unknown, a temporary anomaly.
    /// An acknowledged alarm is held back for a number of samples before it is raised again.
    /// </summary>
    public class SpreadingTableAnomalyDetectionService :
        BaseAnomalyDetector<TramLinePercentileEventArgs>, ISpreadingTableAnomalyDetectionService
    {
        private readonly IDiaryAccessor _diaryAccessor;
        private readonly IOnlineMonitoringService _onlineMonitoringService;
        private readonly IDebugMessageService _debugMessageService;
        private readonly TaggedLogger _logger;

        /// <summary>
        /// Samples left until an acknowledged alarm may be raised again.
        /// </summary>
        private int _alarmRepetitionDelay;

        private SpreadingTableAnomalyReference? _currentReference;

        public SpreadingTableAnomalyDetectionService(IDiaryAccessor diaryAccessor, IOnlineMonitoringService onlineMonitoringService,
            IDebugMessageService debugMessageService, IIoMLogger logger)
        {
            _diaryAccessor = diaryAccessor;
            _onlineMonitoringService = onlineMonitoringService;
            _debugMessageService = debugMessageService;
            _logger = logger.WithTag(ArgusXTOnlineFeature.LOGTAG);
        }

        public event EventHandler ReferenceChanged;

        public SpreadingTableAnomalyReference? CurrentReference
        {
            get => _currentReference;
            private set
            {
                if (Nullable.Equals(_currentReference, value))
                {
                    return;
                }

                _currentReference = value;
                ReferenceChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override bool IsActive() => _onlineMonitoringService.Settings.IsSpreadingTableOptionActive;

        protected override AnomalyAlarm PerformTransform(TramLinePercentileEventArgs input)
        {
            if (_diaryAccessor.ReadTramLinesSafe().Length < Spec.ANOMALYDETECTION_SPREADINGTABLE_REQUIREDTRAMLINES)
            {
                _logger.Debug("No spreading table anomaly found as we don't have enough tram lines yet");
                CurrentReference = null;
                return AnomalyAlarm.None(AnomalyValue.INACTIVE);
            }

            var percentile = input.Percentile.ToThrowingAngleEquivalent();
            var references = SpreadingTableAnomalyReference.ListFrom(_diaryAccessor.ReadSpreadQualityReferencesSafe(), percentile);
            var radius = _onlineMonitoringService.Settings.RadiusEvaluationReferences;

            AnomalyValue anomaly;
            if (references.TryGetNewestInRange(radius, out var reference))
            {
                CurrentReference = reference;
                anomaly = reference.Quality.IsInsufficientQuality() ? AnomalyValue.PERMANENT : AnomalyValue.NONE;
            }
            else
            {
                CurrentReference = null;
                anomaly = AnomalyValue.TEMPORARY;
            }

            _logger.Debug($"Spreading table anomaly {anomaly} for percentile {input.Percentile} with reference {CurrentReference?.ToString() ?? "none"} in {references}");
            EnqueueDebugMessage(input.Percentile, percentile, anomaly, references.Nearest);

            // An acknowledged alarm stays silent until its delay has run out.
            if (anomaly == AnomalyValue.PERMANENT && _alarmRepetitionDelay > 0)
            {
                return AnomalyAlarm.None(anomaly);
            }

            return AlarmFor(anomaly);
        }

        /// <summary>
        /// Each classified sample counts the repetition delay down; when it runs out while the anomaly
        /// is still permanent, the alarm is raised again.
        /// </summary>
        public AnomalyEventArgs Transform(TransientMachineModeEventArgs input)
        {
            if (!IsActive())
            {
                return TransformInactive();
            }

            if (_alarmRepetitionDelay > 0 && --_alarmRepetitionDelay == 0 && CurrentAnomaly == AnomalyValue.PERMANENT)
            {
                CurrentAlarm = AlarmFor(CurrentAnomaly);
            }

            return new AnomalyEventArgs(CurrentAlarm);
        }

        /// <summary>
        /// The acknowledged alarm is cleared while the anomaly is kept, and held back for
        /// <see cref="Spec.ANOMALYDETECTION_SPREADINGTABLE_ALARM_REPETITION_DELAY_SAMPLE_AMOUNT"/> samples.
        /// </summary>
        public AnomalyEventArgs Transform(AcknowledgeAlarmEventArgs input)
        {
            if (!IsActive())
            {
                return TransformInactive();
            }

            if (input.Alarm == CurrentAlarm.Message && input.Alarm != AlarmMessageValue.NONE)
            {
                _alarmRepetitionDelay = Spec.ANOMALYDETECTION_SPREADINGTABLE_ALARM_REPETITION_DELAY_SAMPLE_AMOUNT;
                CurrentAlarm = AnomalyAlarm.NoneWithSpreadQualityTestRecommendation(CurrentAnomaly);
            }

            return new AnomalyEventArgs(CurrentAlarm);
        }

        /// <summary>
        /// A new active diary starts without reference and alarm.
        /// </summary>
        public AnomalyEventArgs Transform(ActiveDiaryEventArgs input)
        {
            if (!IsActive())
            {
                return TransformInactive();
            }

            _alarmRepetitionDelay = 0;
            CurrentReference = null;
            CurrentAlarm = AnomalyAlarm.None();
            return new AnomalyEventArgs(CurrentAlarm);
        }

        /// <summary>
        /// A new quality test of sufficient quality clears the anomaly; otherwise it stays temporary
        /// until the next tram lines are compared with the new reference.
        /// </summary>
        public AnomalyEventArgs Transform(MobileTestResultArgs input)
        {
            if (!IsActive())
            {
                return TransformInactive();
            }

            _alarmRepetitionDelay = 0;
            CurrentAlarm = AnomalyAlarm.None(input.QualityReference.distributionQuality.IsSufficientQuality()
                ? AnomalyValue.NONE
                : AnomalyValue.TEMPORARY);
            return new AnomalyEventArgs(CurrentAlarm);
        }

        private void EnqueueDebugMessage(MonitoringVector<Normalized> percentile, MonitoringVector<ThrowingAngleEquivalent> percentileAngleEquivalent,
            AnomalyValue anomaly, SpreadingTableAnomalyReference? nearest)
        {
            var message = new AnomalyDetectionSpreadingTableMessage(
                (float)percentile.Width,
                (float)percentile.Angle,
                (float)percentileAngleEquivalent.Width,
                anomaly == AnomalyValue.PERMANENT,
                (float)(nearest?.Distance ?? -1),
                nearest?.Quality ?? DistributionQuality.Unknown,
                nearest?.Source ?? QualitySource.SpreadTable);
            _debugMessageService.Enqueue(message);
        }
    }
}
