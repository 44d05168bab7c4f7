using Zenvabex.Can.Filters;
using Selviria.IoM.AppFramework.BLE.Hardware.Driver;

namespace Selviria.IoM.AppFramework.BLE.Filters;

public interface IFilterController
{
    public IFilterConfigurationCollection Configuration { get; }
    /// <summary>
    /// Set all listed filters from <see cref="Configuration" /> on the internal slots of can2bt adapter
    /// </summary>
    public Task ApplyTo( IBleCommandController commands, CancellationToken cancellationToken = default );
}
