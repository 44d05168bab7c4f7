/*
 * Supplies the heartbeat to the cyclic sender, assembling it on each request from four services:
 * the monitoring setting, the current machine mode, the overall anomaly result and the lifecycle
 * state. Nothing is cached, so each cycle's heartbeat reflects the state at the moment the loop
 * reaches this provider.
 */
using System.Collections.Generic;
using SpreaderToolbox.ArgusXTOnline.Communication.Models;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Services;
using SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Services;
using SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Services;
using SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Models;
using SpreaderToolbox.ArgusXTOnline.Lifecycle.Services;

namespace SpreaderToolbox.ArgusXTOnline.Communication.Services
{
    /// <summary>
    /// Builds the heartbeat on demand and adds it to every cycle of the cyclic loop.
    /// </summary>
    public class HeartbeatMessageService : ICyclicMessageProvider
    {
        private readonly IOnlineMonitoringService _onlineMonitoringService;
        private readonly IMachineModeService _machineModeService;
        private readonly IOverallAnomalyService _anomalyService;
        private readonly IArgusXTLifecycleService _lifecycleService;

        public HeartbeatMessageService(IOnlineMonitoringService onlineMonitoringService, IMachineModeService machineModeService, IOverallAnomalyService anomalyService, IArgusXTLifecycleService lifecycleService)
        {
            _onlineMonitoringService = onlineMonitoringService;
            _machineModeService = machineModeService;
            _anomalyService = anomalyService;
            _lifecycleService = lifecycleService;
        }

        /// <summary>
        /// Every read builds a new Heartbeat, so two reads in a row can differ if the services
        /// change in between.
        /// </summary>
        public Heartbeat Message => CreateHeartbeat();

        private Heartbeat CreateHeartbeat()
        {
            // CurrentAlarm is read once, so the anomaly, the alarm message and the test
            // recommendation all come from the same result.
            var overallResult = _anomalyService.CurrentAlarm;
            return new Heartbeat(MonitoringEnabled, MachineWorkingMode, overallResult.Anomaly, overallResult.Message, overallResult.RecommendSpreadQualityTest, _lifecycleService.State);
        }

        private bool MonitoringEnabled => _onlineMonitoringService.Settings.IsMonitoringEnabled;

        private MachineWorkingMode MachineWorkingMode => _machineModeService.Current;

        /// <summary>
        /// Yields one heartbeat, built from the current state.
        /// </summary>
        public IEnumerable<IMessage> CreateMessages()
        {
            yield return Message;
        }
    }
}
