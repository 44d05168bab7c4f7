/*
 * A disposable source of a single current quality level that raises an event whenever that level
 * changes.
 */
using Selviria.IoM.AppFramework.BLE.Connection;

namespace Selviria.IoM.AppFramework.BLE.QualitySources;

internal interface IConnectionQualitySource : IDisposable
{
    public event EventHandler? CurrentQualityChanged;

    public QualityLevel CurrentQuality { get; }
}
