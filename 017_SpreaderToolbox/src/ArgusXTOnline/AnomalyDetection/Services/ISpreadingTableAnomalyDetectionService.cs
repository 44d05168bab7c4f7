/*
 * Anomaly detector for the spreading table. It turns tram-line percentiles, alarm
 * acknowledgements, active-diary changes, mobile test results and transient machine modes into
 * anomaly events. It also exposes its current reference, which is nullable, and raises
 * ReferenceChanged when that reference changes.
 */
using System;
using SpreaderToolbox.ArgusXTOnline.ActiveDiary.Models;
using SpreaderToolbox.ArgusXTOnline.Alarm.Models;
using SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Models;
using SpreaderToolbox.ArgusXTOnline.Dataflow;
using SpreaderToolbox.ArgusXTOnline.MobileTest.Models;
using SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Models;
using SpreaderToolbox.ArgusXTOnline.TramLineDetection.Models;

namespace SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Services;

public interface ISpreadingTableAnomalyDetectionService : IAnomalyDetector, 
    ITransform<TramLinePercentileEventArgs, AnomalyEventArgs>,
    ITransform<AcknowledgeAlarmEventArgs, AnomalyEventArgs>,
    ITransform<ActiveDiaryEventArgs, AnomalyEventArgs>,
    ITransform<MobileTestResultArgs, AnomalyEventArgs>,
    ITransform<TransientMachineModeEventArgs, AnomalyEventArgs>
{
    #region Properties

    SpreadingTableAnomalyReference? CurrentReference { get; }
    
    #endregion
    
    #region Events

    event EventHandler ReferenceChanged;
    
    #endregion
}
