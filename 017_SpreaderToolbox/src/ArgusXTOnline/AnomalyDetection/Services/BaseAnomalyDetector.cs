using SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Models;
using SpreaderToolbox.ArgusXTOnline.Communication.Models;
using SpreaderToolbox.ArgusXTOnline.Dataflow;

namespace SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Services;

/// <summary>
/// An anomaly detector that evaluates its main input only while its option is active, and holds the
/// alarm of its last evaluation.
/// </summary>
public abstract class BaseAnomalyDetector<TInput> : IAnomalyDetector, ITransform<TInput, AnomalyEventArgs>
{
    #region Properties

    public AnomalyValue CurrentAnomaly => CurrentAlarm.Anomaly;

    public AnomalyAlarm CurrentAlarm { get; protected set; } = AnomalyAlarm.None();

    #endregion

    #region Methods

    public AnomalyEventArgs Transform(TInput input)
    {
        if (!IsActive())
        {
            return TransformInactive();
        }

        CurrentAlarm = PerformTransform(input);
        return new AnomalyEventArgs(CurrentAlarm);
    }

    protected abstract bool IsActive();

    protected abstract AnomalyAlarm PerformTransform(TInput input);

    /// <summary>
    /// While the option is off the detector reports INACTIVE.
    /// </summary>
    protected virtual AnomalyEventArgs TransformInactive()
    {
        CurrentAlarm = AnomalyAlarm.None(AnomalyValue.INACTIVE);
        return new AnomalyEventArgs(CurrentAlarm);
    }

    /// <summary>
    /// Only a permanent anomaly raises the spread pattern alarm.
    /// </summary>
    protected static AnomalyAlarm AlarmFor(AnomalyValue anomaly)
        => anomaly == AnomalyValue.PERMANENT ? AnomalyAlarm.InSpreadPattern() : AnomalyAlarm.None(anomaly);

    #endregion
}
