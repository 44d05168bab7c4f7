/*
 * Reads SliderPositionFactor records from the registry's Basic content-group database and returns
 * all of them, or only those matching a caller's predicate. The registry is asked for the database
 * on every call, so no collection handle is kept between queries.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using LiteDB.Async;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Models;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace SpreaderToolbox.Services.ModelServices
{
    public class SliderPositionFactorService : ISliderPositionFactorService
    {
        private readonly IDatabaseRegistry databaseRegistry;

        public SliderPositionFactorService(IDatabaseRegistry databaseRegistry)
        {
            this.databaseRegistry = databaseRegistry;
        }

        /// <summary>
        /// The method is not async and returns the LiteDB task directly, so an exception thrown
        /// while getting the database or collection reaches the caller at once rather than through
        /// the returned task.
        /// </summary>
        public Task<IEnumerable<SliderPositionFactor>> GetSliderPositionFactors(Expression<global::System.Func<SliderPositionFactor, bool>>? filter = null)
        {
            ILiteCollectionAsync<SliderPositionFactor> collection = databaseRegistry.GetOrOpen(ContentGroup.Basic).GetCollection<SliderPositionFactor>();

            if (filter != null)
            {
                return collection.FindAsync(filter);
            }
            else
            {
                return collection.FindAllAsync();
            }
        }
    }
}
