/*
 * Returns every supported country stored in the SpreadTableCountries database as a list, with no
 * filter or ordering applied.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Models.Intern.EnhancedCommonTypes;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Entities;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Services.ModelServices
{
    public class SpreadTableSupportedCountriesService : ISpreadTableSupportedCountriesService
    {
        private readonly IDatabaseRegistry databaseRegistry;

        public SpreadTableSupportedCountriesService(IDatabaseRegistry databaseRegistry)
        {
            this.databaseRegistry = databaseRegistry;
        }

        public Task<List<SpreadTableSupportedCountry>> GetCountries()
        {
            // The database is taken from the registry on each call.
            var database = databaseRegistry.GetOrOpen(ContentGroup.SpreadTableCountries);

            var collection = database.GetCollection<SpreadTableSupportedCountry>();

            // An unfiltered query over the collection, so ToListAsync returns every stored
            // country.
            var query = collection.Query();

            return query.ToListAsync();
        }
    }
}
