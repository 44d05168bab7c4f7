/*
 * A collection of filter configurations that can also take a batch of entries or every entry from
 * a configuration source.
 */
namespace Selviria.IoM.AppFramework.BLE.Filters;

public interface IFilterConfigurationCollection : ICollection< IFilterConfiguration >
{
    public void AddRange( IEnumerable< IFilterConfiguration > configurations );
    public void Add( IFilterConfigurationSource configurations );
}
