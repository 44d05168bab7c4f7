/*
 * Exposes one overall quality level and reports its changes through INotifyPropertyChanged.
 */
using System.ComponentModel;

namespace Selviria.IoM.AppFramework.BLE.QualitySources;

public interface IConnectionQualityMonitor : INotifyPropertyChanged
{
    public QualityLevel OverallQualityLevel { get; }
}
