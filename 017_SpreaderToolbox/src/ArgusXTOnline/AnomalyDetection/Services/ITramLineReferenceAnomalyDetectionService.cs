using SpreaderToolbox.ArgusXTOnline.ActiveDiary.Models;
using SpreaderToolbox.ArgusXTOnline.Alarm.Models;
using SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Models;
using SpreaderToolbox.ArgusXTOnline.Dataflow;
using SpreaderToolbox.ArgusXTOnline.MobileTest.Models;
using SpreaderToolbox.ArgusXTOnline.TramLineDetection.Models;

namespace SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Services;

/// <summary>
/// Consumes tram line pair averages, acknowledgements, mobile test results and diary changes, each
/// yielding an anomaly event.
/// </summary>
public interface ITramLineReferenceAnomalyDetectionService : IAnomalyDetector,
    ITransform<TramLinePairAverageEventArgs, AnomalyEventArgs>,
    ITransform<AcknowledgeAlarmEventArgs, AnomalyEventArgs>,
    ITransform<MobileTestResultArgs, AnomalyEventArgs>,
    ITransform<ActiveDiaryEventArgs, AnomalyEventArgs>
{
}
