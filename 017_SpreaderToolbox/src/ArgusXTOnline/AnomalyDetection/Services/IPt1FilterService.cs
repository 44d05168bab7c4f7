/*
 * Filter over normalized monitoring vectors: Initialize sets the start value, Update feeds new
 * samples, and CurrentValue gives the result.
 */
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;

namespace SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Services;

public interface IPt1FilterService
{
    #region Properties

    MonitoringVector<Normalized> CurrentValue { get; }

    #endregion

    #region Methods

    void Initialize(MonitoringVector<Normalized> value);

    void Update(MonitoringVector<Normalized> value);

    #endregion
}
