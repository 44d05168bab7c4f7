/*
 * Declares an asynchronous lookup that returns the list of countries supported for spread tables.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SpreaderToolbox.Synchronization.Entities;

namespace SpreaderToolbox.DependencyServices.ModelServiceInterfaces
{
    public interface ISpreadTableSupportedCountriesService
    {
        Task<List<SpreadTableSupportedCountry>> GetCountries();
    }
}
