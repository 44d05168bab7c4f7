/*
 * The status service is a sink for five event streams: machine mode, tram-line pair averages,
 * anomalies, mobile test results and active-diary events. It combines these inputs into one
 * OnlineMonitoringStatus, read through Status. StatusChanged carries
 * OnlineMonitoringStatusChangedEventArgs, so subscribers get the change in the event itself
 * without polling Status.
 */
using Selviria.IoM.AppFramework.Core.InterfaceTemplates;
using SpreaderToolbox.ArgusXTOnline.ActiveDiary.Models;
using SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Models;
using SpreaderToolbox.ArgusXTOnline.Dataflow;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;
using SpreaderToolbox.ArgusXTOnline.MobileTest.Models;
using SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Models;
using SpreaderToolbox.ArgusXTOnline.TramLineDetection.Models;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Services
{
    public interface IOnlineMonitoringStatusService : ISink<MachineModeEventArgs>
                                                    , ISink<TramLinePairAverageEventArgs> 
                                                    , ISink<AnomalyEventArgs>
                                                    , ISink<MobileTestResultArgs>
                                                    , ISink<ActiveDiaryEventArgs>
    {
        /// <summary>
        /// This is the single combined view of all five sink inputs.
        /// </summary>
        OnlineMonitoringStatus Status { get; }
        event System.EventHandler<OnlineMonitoringStatusChangedEventArgs> StatusChanged;
    }
}
