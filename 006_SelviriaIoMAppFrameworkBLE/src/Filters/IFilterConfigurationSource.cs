namespace Selviria.IoM.AppFramework.BLE.Filters;

/// <summary>
/// Determines whether the source is capable of delivering configurations for filters from configuration dedicated repository
/// </summary>
public interface IFilterConfigurationSource
{
    /// <summary>
    /// Enumerated each time the source is added to a collection.
    /// </summary>
    public IEnumerable< IFilterConfiguration > Configurations { get; }
}
