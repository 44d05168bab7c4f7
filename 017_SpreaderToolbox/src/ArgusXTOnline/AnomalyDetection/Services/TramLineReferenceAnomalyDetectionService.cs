using System;
using System.Linq;
using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.IoM.AppFramework.Telemetry.Core.Values;
using Selviria.SelmeRo.SpreadTestCalculation.Public;
using SpreaderToolbox.ArgusXTOnline.ActiveDiary.Models;
using SpreaderToolbox.ArgusXTOnline.Alarm.Models;
using SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Models;
using SpreaderToolbox.ArgusXTOnline.Calculation;
using SpreaderToolbox.ArgusXTOnline.Communication.Models;
using SpreaderToolbox.ArgusXTOnline.Communication.Services;
using SpreaderToolbox.ArgusXTOnline.Extensions;
using SpreaderToolbox.ArgusXTOnline.MobileTest.Models;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Services;
using SpreaderToolbox.ArgusXTOnline.TramLineDetection.Models;
using SpreaderToolbox.Models.EventArguments;
using SpreaderToolbox.Models.Intern.ArgusXt;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Services.Telemetry;

namespace SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Services
{
    /// <summary>
    /// This service detects spreading quality anomalies during work process of a spreader by comparing the current tramline's spread quality parameters to its initial reference.
    /// The initial reference can be created based on the diary's spread quality reference (by device, spreading table or nutritional guide) or a probe. 
    /// The current calculated PT1 filter value is also used as a base for the anomaly detection. 
    /// An anomaly is detected, when the average of the current tramline pair differs too much from the PT1 filter value.
    /// Each anomalous parameter increases an anomaly counter, each iteration without anomaly decreases it by one.
    /// While the counter is above zero, a temporary alarm is triggered.
    /// From a counter of three on, a permanent alarm is triggered.
    /// The service receives calculated tramline parameters via <see cref="TramLinePairAverageEventArgs"/> event to detect anomalies.
    /// Additionally, anomalies reset due to diary changes, PT1 reinitialization (e. g. sight crate change) and alarm acknowledgements are detected.
    /// </summary>
    public class TramLineReferenceAnomalyDetectionService :
        BaseAnomalyDetector<TramLinePairAverageEventArgs>, ITramLineReferenceAnomalyDetectionService
    {
        private readonly IPt1FilterService _filterService;
        private readonly IDiaryAccessor _diaryAccessor;
        private readonly IOnlineMonitoringService _onlineMonitoringService;
        private readonly IDebugMessageService _debugMessageService;
        private readonly TaggedLogger _logger;

        /// <summary>
        /// Saturating anomaly counter. 0 means no anomaly, 1 to 2 temporary, 3 or more permanent.
        /// UpdateAnomalyCounter clamps it to 0..ushort.MaxValue instead of letting it wrap.
        /// </summary>
        private ushort _spreadPatternAnomaliesInTramLinesCounter;

        public TramLineReferenceAnomalyDetectionService(IPt1FilterService filterService,
            IDiaryAccessor diaryAccessor, IOnlineMonitoringService onlineMonitoringService, IDebugMessageService debugMessageService, IIoMLogger logger)
        {
            _filterService = filterService;
            _diaryAccessor = diaryAccessor;
            _onlineMonitoringService = onlineMonitoringService;
            _debugMessageService = debugMessageService;
            _logger = logger.WithTag("ArgusXT-online");

            // The filter is seeded at construction so CurrentValue has a value before the first
            // tram line pair or debug message.
            InitializePt1Filter();
        }
        
        private void InitializePt1Filter()
        {
            var xtState = _diaryAccessor.GetXtStateSafe();

            var lastReferenceQuality = _diaryAccessor
                .ReadGoodSpreadQualityReferencesSafe().LastOrDefault();
            
            // The stored PT1 value is used only when both components are positive. A zero in
            // either falls through to the diary reference.
            if (xtState != null && xtState.PT1ValueAngle > 0 && xtState.PT1ValueWidth > 0)
            {
                // option 1: last value of PT1 filter
                // also stores the value, so it can be used as initial PT1 filter value even when losing GPS and launching the status app
                var prev = MonitoringVector.Normalized(xtState.PT1ValueWidth.Value, xtState.PT1ValueAngle.Value);
                InitializePt1Filter(prev);
            }
            else if (lastReferenceQuality != null)
            {
                // option 2: spread quality reference from diary
                InitializePt1Filter(lastReferenceQuality);
            }
            else
            {
                // option 3: spread quality reference not available. can happen e. g. if "Quality Settings" dialog is skipped by pressing back button. 
                // use 0/0 as fallback to avoid crashes
                InitializePt1Filter(MonitoringVector<Normalized>.ZERO);
            }
        }

        /// <summary>
        /// Call this to (re)initialize the PT1 filter using <paramref name="reference"/> as initial value.
        /// </summary>
        private void InitializePt1Filter(SpreadQualityReference reference)
        {
            var vector = MonitoringVector.FromReference(reference);
            InitializePt1Filter(vector);
        }
        
        private void InitializePt1Filter(MonitoringVector<Normalized> vector)
        {
            _filterService.Initialize(vector);
            // This stores the filter's resulting CurrentValue rather than the input, so the first
            // branch above can restore it later.
            _diaryAccessor.TryStorePT1Value(_filterService.CurrentValue);
        }

        private void OffsetPt1Filter(MobileTestEventArgs mobileTestArgs, IValueLookup values)
        {
            void Fail(string msg) => _logger.Error($"{msg}. Can't offset PT1 filter value");
            
            var prev = _filterService.CurrentValue;

            var discSpeedChange = mobileTestArgs.resultingDiscSpeedChange;
            // The change is scaled down by 10 and rounded to the nearest even number on halves.
            // For example, 25 gives 2 and 35 gives 4.
            var throwingDirectionDelta = (int)Math.Round(mobileTestArgs.resultingThrowingDirectionChange / 10f);

            var spreadingDisc = values.Get<SpreaderDisc>(SpreaderDescriptor.SpreadingDisc);
            var nominalSpeed = values.Get<ushort>(SpreaderDescriptor.SpreadDiscNominalSpeed);

            // A missing signal value or a missing tram line only logs an error. The filter and the
            // stored value keep their previous value.
            if (spreadingDisc is null)
            {
                Fail("Found no latest value for spreadingDisc signal");
                return;
            }

            if (nominalSpeed is null)
            {
                Fail("Found no latest value for nominalDiscSpeed signal");
                return;
            }

            // Only the last two tram lines are averaged. The ushort cast truncates, so 540 and 545
            // give 542.
            var tramlines = _diaryAccessor.ReadTramLinesSafe().TakeLastSafe(2).ToArray();
            if (tramlines.Length == 0)
            {
                Fail("Found no tram lines in diary");
                return;
            }

            var discSpeed = (ushort)tramlines.Average(tramLine => tramLine.discSpeed);

            // InitializePt1Filter is the last step, so an OverflowException leaves the filter and
            // the stored value unchanged.
            try
            {
                var discType = spreadingDisc.Value.ToDiscValue();
                var correction = new PT1FilterCorrection(
                    prev, discSpeedChange, throwingDirectionDelta,
                    discType, discSpeed, nominalSpeed.Value);

                _logger.Information(
                    $"Offset PT1 filter from {prev} to {correction} after applying changes of {throwingDirectionDelta}° and disc speed {discSpeedChange}");

                // state is set by InitializePt1Filter()
                InitializePt1Filter(correction);
            }
            catch (OverflowException)
            {
                _logger.Information(
                    $"{nameof(OverflowException)} was thrown after calculating new disc speed. Current disc speed: {discSpeed}, change: {discSpeedChange}.");
            }
        }

        protected override bool IsActive() => _onlineMonitoringService.Settings.IsLaneOptionActive;

        protected override AnomalyEventArgs TransformInactive()
        {
            // Returns null, so no AnomalyEventArgs is produced while the lane option is off.
            base.TransformInactive();
            EnqueueEmptyDebugMessage();
            return null;
        }

        /// <summary>
        /// Resets <see cref="_spreadPatternAnomaliesInTramLinesCounter"/> and triggers a temporary spread pattern in tram lines alarm
        /// Triggered when an <see cref="AcknowledgeAlarmEventArgs"/> is received.
        /// </summary>
        public AnomalyEventArgs Transform(AcknowledgeAlarmEventArgs input)
        {
            if (!IsActive())
            {
                return TransformInactive();
            }

            // With 2, two clean pairs bring the counter back to 0. A single anomalous parameter in
            // the next pair reaches 3 and raises the permanent alarm.
            const ushort resetCounter = 2; // directly trigger temporary alarm
            // The debug message is sent only when the counter actually changed.
            var resetCounterHad = resetCounter != _spreadPatternAnomaliesInTramLinesCounter;
            _spreadPatternAnomaliesInTramLinesCounter = resetCounter;

            if (resetCounterHad)
            {
                EnqueueEmptyDebugMessage();
            }

            var anomalyValue = AnomalyValueForCurrentCounter();
            CurrentAlarm = AnomalyAlarm.NoneWithSpreadQualityTestRecommendation(anomalyValue);

            return new AnomalyEventArgs(CurrentAlarm);
        }

        /// <summary>
        /// Resets <see cref="_spreadPatternAnomaliesInTramLinesCounter"/> and triggers a temporary spread pattern in tram lines alarm
        /// Triggered when an <see cref="ActiveDiaryEventArgs"/> is received.
        /// </summary>
        public AnomalyEventArgs Transform(ActiveDiaryEventArgs input)
        {
            if (!IsActive())
            {
                return TransformInactive();
            }

            // The filter is re-seeded with the same priority as at construction: stored PT1 value,
            // then the last diary reference, then zero.
            InitializePt1Filter();
            ResetAnomalyCounterAndUpdateAlarm(AnomalyValue.TEMPORARY);
            EnqueueEmptyDebugMessage();

            return new AnomalyEventArgs(CurrentAlarm);
        }

        public AnomalyEventArgs Transform(MobileTestResultArgs input)
        {
            if (!IsActive())
            {
                return TransformInactive();
            }

            var referenceQuality = input.QualityReference;
            var args = input.Args;
            var values = input.Values;

            // A test of sufficient quality becomes the new reference and clears the alarm.
            // Otherwise the current filter value is shifted by the test's setting changes, and a
            // temporary alarm is kept.
            if (referenceQuality.distributionQuality.IsSufficientQuality())
            {
                // initialize filter with new value
                InitializePt1Filter(referenceQuality);
                ResetAnomalyCounterAndUpdateAlarm();
            }
            else
            {
                OffsetPt1Filter(args, values);
                ResetAnomalyCounterAndUpdateAlarm(AnomalyValue.TEMPORARY);
            }

            EnqueueEmptyDebugMessage();

            return new AnomalyEventArgs(CurrentAlarm);
        }

        protected override AnomalyAlarm PerformTransform(TramLinePairAverageEventArgs input) => PerformTransform(input.Value);

        private AnomalyAlarm PerformTransform(MonitoringVector<Normalized> pairAverage)
        {
            var settings = _onlineMonitoringService.Settings;

            var tramLines = _diaryAccessor.ReadTramLinesSafe().ToArray();
            // With fewer than three tram lines the result is INACTIVE and the counter is left
            // untouched.
            if (tramLines.Length < 3)
            {
                _logger.Debug("No tramline reference anomaly found as we don't have enough tram lines yet");
                EnqueueEmptyDebugMessage();
                return AnomalyAlarm.None(AnomalyValue.INACTIVE);
            }

            // this can be 0, 1 or 2 depending on the number of anomalous parameters
            short diff = 0;
            var anomalyInThrowingAngleSk = false;
            var anomalyInThrowingWidthSk = false;

            var currentSpreadPattern = _filterService.CurrentValue;
            // Absolute difference per component. For example, a pair width of 22 against a filter
            // width of 24 gives 2.
            var delta = (pairAverage - currentSpreadPattern).Abs();

            if (delta.Angle > settings.DeviationDwellingTime)
            {
                diff += 1;
                anomalyInThrowingAngleSk = true;
                _logger.Information(
                    $"Anomaly detected: throwing angle delta of {delta.Angle}° exceeds threshold of {settings.DeviationDwellingTime}°. Increasing counter to {_spreadPatternAnomaliesInTramLinesCounter + diff}");
            }

            if (delta.Width > settings.DeviationThrowingWidth)
            {
                diff += 1;
                anomalyInThrowingWidthSk = true;
                _logger.Information(
                    $"Anomaly detected: throwing width delta of {delta.Width}m exceeds threshold of {settings.DeviationThrowingWidth}m. Increasing counter to {_spreadPatternAnomaliesInTramLinesCounter + diff}");
            }

            // if no anomaly found, reduce previously found anomalies by one, but never below 0
            if (diff > 0)
            {
                // an anomaly was found
                UpdateAnomalyCounter(diff);
            } else if (_spreadPatternAnomaliesInTramLinesCounter > 0)
            {
                // A clean pair lowers the counter by only one, so an anomaly of 2 needs two clean
                // pairs to clear.
                UpdateAnomalyCounter(-1);
                _logger.Debug($"No anomaly detected. Decreasing counter to {_spreadPatternAnomaliesInTramLinesCounter}");
            }

            EnqueueDebugMessage(anomalyInThrowingAngleSk, anomalyInThrowingWidthSk, delta);

            var anomalyValue = AnomalyValueForCurrentCounter();
            return AlarmFor(anomalyValue);
        }
        
        private void UpdateAnomalyCounter(short diff)
        {
            try
            {
                // The sum is computed as int. The checked cast throws when the result falls
                // outside 0..65535, and the catch clamps it to the nearer bound.
                _spreadPatternAnomaliesInTramLinesCounter = checked((ushort)(_spreadPatternAnomaliesInTramLinesCounter + diff));
            }
            catch (OverflowException)
            {
                _spreadPatternAnomaliesInTramLinesCounter = diff > 0 ? ushort.MaxValue : (ushort)0;
            }
        }

        /// <summary>
        /// With an override the alarm can read TEMPORARY while the counter is 0. The next clean
        /// pair then yields NONE.
        /// </summary>
        private void ResetAnomalyCounterAndUpdateAlarm(AnomalyValue? anomalyOverride = default)
        {
            _spreadPatternAnomaliesInTramLinesCounter = 0;
            var anomalyValue = anomalyOverride ?? AnomalyValueForCurrentCounter();
            CurrentAlarm = AnomalyAlarm.None(anomalyValue);
        }

        private AnomalyValue AnomalyValueForCurrentCounter()
        {
            // The inactive state takes precedence over any counter value.
            if (!IsActive())
            {
                return AnomalyValue.INACTIVE;
            }

            if (_spreadPatternAnomaliesInTramLinesCounter >= 3)
            {
                return AnomalyValue.PERMANENT;
            }

            if (_spreadPatternAnomaliesInTramLinesCounter > 0)
            {
                return AnomalyValue.TEMPORARY;
            }

            return AnomalyValue.NONE;
        }

        /// <summary>
        /// Reports no anomalous parameters and a zero delta, together with the current filter value
        /// and counter.
        /// </summary>
        private void EnqueueEmptyDebugMessage()
        {
            var anomalyInThrowingAngleSk = false;
            var anomalyInThrowingWidthSk = false;
            EnqueueDebugMessage(anomalyInThrowingAngleSk, anomalyInThrowingWidthSk, MonitoringVector<Normalized>.ZERO);
        }

        private void EnqueueDebugMessage(in bool anomalyInThrowingAngleSk, in bool anomalyInThrowingWidthSk, in MonitoringVector<Normalized> delta)
        {
            var currentSpreadPattern = _filterService.CurrentValue;
            var message = new PT1OfTramlinePairsMessage(
                (float)currentSpreadPattern.Width,
                (float)currentSpreadPattern.Angle,
                _spreadPatternAnomaliesInTramLinesCounter,
                anomalyInThrowingAngleSk,
                anomalyInThrowingWidthSk,
                (float)delta.Angle, (float)delta.Width
            );
            _debugMessageService.Enqueue(message);
        }
    }
}
