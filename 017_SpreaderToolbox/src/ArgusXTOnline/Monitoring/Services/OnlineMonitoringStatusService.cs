/*
 * Combines the state of the monitoring, machine mode, tram line averaging, anomaly, PT1 filter and
 * diary services into one OnlineMonitoringStatus, and raises StatusChanged when that value
 * changes. Each input triggers a full recompute from the services' current properties: a posted
 * machine mode, tram line average, anomaly, mobile test result or diary event, or a monitoring
 * state or reference change event. The payloads themselves are ignored. The constructor subscribes
 * to the two events and computes the first status, and Dispose removes those subscriptions.
 */
using System;
using System.Linq;
using Selviria.IoM.AppFramework.Core;
using SpreaderToolbox.ArgusXTOnline.ActiveDiary.Models;
using SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Models;
using SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Services;
using SpreaderToolbox.ArgusXTOnline.Dataflow;
using SpreaderToolbox.ArgusXTOnline.Extensions;
using SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Models;
using SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Services;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;
using SpreaderToolbox.ArgusXTOnline.MobileTest.Models;
using SpreaderToolbox.ArgusXTOnline.TramLineDetection.Models;
using SpreaderToolbox.ArgusXTOnline.TramLineDetection.Services;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Models.Intern.ArgusXt;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Services
{
    public class OnlineMonitoringStatusService :
        SafeDisposable,
        IOnlineMonitoringStatusService,
        ISink<MachineModeEventArgs>,
        ISink<TramLinePairAverageEventArgs>,
        ISink<AnomalyEventArgs>,
        ISink<MobileTestResultArgs>,
        ISink<ActiveDiaryEventArgs>
    {
        private readonly IOnlineMonitoringService _onlineMonitoringService;
        private readonly IMachineModeService _machineModeService;
        private readonly ITramLinePairAveragingService _tramLinePairAveragingService;
        private readonly ISpreadingTableAnomalyDetectionService _spreadingTableAnomalyDetectionService;
        private readonly IOverallAnomalyService _overallAnomalyService;
        private readonly IPt1FilterService _pt1FilterService;
        private readonly IDiaryAccessor _diaryAccessor;


        /// <summary>
        /// Last computed status; each recompute is compared against it so that only real changes
        /// notify.
        /// </summary>
        private OnlineMonitoringStatus _status;
        
        public OnlineMonitoringStatusService(
            IOnlineMonitoringService onlineMonitoringService, 
            IMachineModeService machineModeService,
            ITramLinePairAveragingService tramLinePairAveragingService,
            ISpreadingTableAnomalyDetectionService spreadingTableAnomalyDetectionService,
            IOverallAnomalyService overallAnomalyService,
            IPt1FilterService pt1FilterService,
            IDiaryAccessor diaryAccessor
        )
        {
            _onlineMonitoringService = onlineMonitoringService;
            _machineModeService = machineModeService;
            _tramLinePairAveragingService = tramLinePairAveragingService;
            _spreadingTableAnomalyDetectionService = spreadingTableAnomalyDetectionService;
            _overallAnomalyService = overallAnomalyService;
            _pt1FilterService = pt1FilterService;
            _diaryAccessor = diaryAccessor;

            _onlineMonitoringService.StateChanged += OnOnlineMonitoringStateChanged;
            _spreadingTableAnomalyDetectionService.ReferenceChanged += OnSpreadingTableAnomalyDetectionReferenceChanged;
            
            // Runs before any caller can attach to StatusChanged, so the initial status is stored
            // without a notification reaching subscribers.
            UpdateStatus();
        }

        public OnlineMonitoringStatus Status
        {
            get => _status;
            private set
            {
                // Uses the == of OnlineMonitoringStatus, so a recompute that yields an equal
                // status, such as a repeated post of unchanged data, raises nothing.
                if (_status == value) return;
                _status = value;
                StatusChanged?.Invoke(this, new OnlineMonitoringStatusChangedEventArgs(value));
            }
        }

        public event EventHandler<OnlineMonitoringStatusChangedEventArgs>? StatusChanged;

        public void Post(MachineModeEventArgs input) => UpdateStatus();

        public void Post(TramLinePairAverageEventArgs input) => UpdateStatus();

        public void Post(AnomalyEventArgs input) => UpdateStatus();

        public void Post(MobileTestResultArgs input) => UpdateStatus();
        
        public void Post(ActiveDiaryEventArgs input) => UpdateStatus();

        private void OnOnlineMonitoringStateChanged(object? sender, MonitoringStateEventArgs e) => UpdateStatus();

        private void OnSpreadingTableAnomalyDetectionReferenceChanged(object? sender, EventArgs e) => UpdateStatus();

        /// <summary>
        /// Single recompute path used by every Post overload, both event handlers and the
        /// constructor.
        /// </summary>
        internal void UpdateStatus() => Status = CurrentStatus();

        private OnlineMonitoringStatus CurrentStatus()
        {
            // Only EasyCheck and MobileTestKit sources count as tests done by the user; other
            // quality sources never set lastMobileTest.
            static bool QualityTestPerformedByUser(SpreadQualityReference reference)
                => reference.qualitySource == QualitySource.EasyCheck || reference.qualitySource == QualitySource.MobileTestKit;

            var settings = _onlineMonitoringService.Settings;

            // A disabled feature reports FEATURE_DEACTIVATED whatever the device state; with
            // monitoring enabled, states not listed in the switch also map to FEATURE_DEACTIVATED.
            var connectionState = settings.IsMonitoringEnabled
                ? _onlineMonitoringService.State switch
                {
                    MonitoringState.DEVICE_DISCONNECTED => OnlineMonitoringConnectionState.BLUETOOTH_DISCONNECTED,
                    MonitoringState.DEVICE_CONNECTED => OnlineMonitoringConnectionState.ESTABLISHING_CONNECTION,
                    MonitoringState.MONITORING_ACTIVE => OnlineMonitoringConnectionState.ACTIVE,
                    _ => OnlineMonitoringConnectionState.FEATURE_DEACTIVATED
                }
                : OnlineMonitoringConnectionState.FEATURE_DEACTIVATED;

            var measuredValue = _tramLinePairAveragingService.LatestAverageValue;
            // A missing current reference yields the ZERO vector, so the status always carries a
            // vector; the tram line average gets the same fallback below.
            var reference = _spreadingTableAnomalyDetectionService.CurrentReference?.Value ?? MonitoringVector<Normalized>.ZERO;

            // Sorting by createdAt and taking the last match picks the newest user-performed test;
            // if there is none, the result is null and lastMobileTest stays null.
            var latestQualityReference = _diaryAccessor
                .ReadSpreadQualityReferencesSafe()
                .OrderBy(r => r.createdAt)
                .LastOrDefault(QualityTestPerformedByUser);

            // Settings are read a second time, so isMonitoringActive reflects this later read
            // while connectionState was derived from the first one.
            settings = _onlineMonitoringService.Settings;

            // The last hard alarm time is converted to local time, and recommendSpreadQualityTest
            // is false whenever no alarm is current.
            return new OnlineMonitoringStatus(
                connectionState: connectionState,
                isMonitoringActive: settings.IsMonitoringEnabled,
                spreadQuality: _overallAnomalyService.CurrentAnomaly,
                machineMode: _machineModeService.Current,
                tramLinePairAverage: measuredValue ?? MonitoringVector<Normalized>.ZERO,
                pt1Value: _pt1FilterService.CurrentValue,
                spreadingTableAnomalyDetectionReference: reference,
                lastMobileTest: ToNullableDateTimeOffset(latestQualityReference?.createdAt),
                lastAnomalyDetected: _overallAnomalyService.LastHardAlarmAt?.ToLocalTime(),
                recommendSpreadQualityTest: _overallAnomalyService.CurrentAlarm?.RecommendSpreadQualityTest ?? false
            );
        }

        /// <summary>
        /// The DateTimeOffset constructor takes the offset from DateTime.Kind: zero for Utc, and
        /// the local zone's offset for Local or Unspecified.
        /// </summary>
        private static DateTimeOffset? ToNullableDateTimeOffset(DateTime? datetime)
        {
            if (datetime == null) return null;
            return new DateTimeOffset(datetime.Value);
        }
        
        /// <summary>
        /// Detaches the two handlers attached in the constructor; the sink inputs arrive through
        /// Post and need no unsubscription here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _onlineMonitoringService.StateChanged -= OnOnlineMonitoringStateChanged;
            _spreadingTableAnomalyDetectionService.ReferenceChanged -= OnSpreadingTableAnomalyDetectionReferenceChanged;
        }
    }
}
