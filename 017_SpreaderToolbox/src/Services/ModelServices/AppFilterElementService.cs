/*
 * Loads AppFilterElement records for one profile from a LiteDB collection reached through the
 * database registry. Unfiltered reads are kept in a per-profile in-memory cache until ClearCache
 * empties it. Filtered reads always go to the collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Services.ModelServices
{
    using LiteDB.Async;

    public class AppFilterElementService : IAppFilterElementService
    {
        private readonly IDatabaseRegistry databaseRegistry;
        /// <summary>
        /// Keyed by profile id and holding only unfiltered full-collection results; an empty cached
        /// list counts as a miss, so a profile with an empty collection is re-read on every
        /// unfiltered call.
        /// </summary>
        private Dictionary<string, IReadOnlyList<AppFilterElement>> cacheAppFilterElements = new Dictionary<string, IReadOnlyList<AppFilterElement>>();

        public AppFilterElementService(IDatabaseRegistry databaseRegistry)
        {
            this.databaseRegistry = databaseRegistry;
        }

        public async Task<IReadOnlyList<AppFilterElement>> GetAppFilterElements(string profileId, Expression<Func<AppFilterElement, bool>>? filter = null)
        {
            if (string.IsNullOrWhiteSpace(profileId))
            {
                throw new ArgumentNullException(nameof(profileId));
            }

            // When no store exists for the profile's content group, an empty array is returned
            // without opening a collection or touching the cache.
            Identifiable appContentGroup = ContentGroup.GetAppFilterElement(profileId);
            if (!databaseRegistry.Exists(appContentGroup))
            {
                return Array.Empty<AppFilterElement>();
            }

            ILiteCollectionAsync<AppFilterElement> collection = databaseRegistry.GetOrOpenCollection<AppFilterElement>(appContentGroup);
            if (filter == null)
            {
                if (cacheAppFilterElements.ContainsKey(profileId) == false
                     || cacheAppFilterElements[profileId].Count()==0)
                {
                    // The results are materialised with ToArray, so the cached list does not
                    // re-enumerate the query on later calls.
                    var cachedAppFilterElements = await collection.FindAllAsync().ConfigureAwait(false);
                    cacheAppFilterElements[profileId] = cachedAppFilterElements.ToArray();
                }
                return cacheAppFilterElements[profileId];
            }

            // Filtered queries neither read nor fill the cache, so they reflect the store at call
            // time even when a cached list is stale.
            var results = await collection.FindAsync(filter).ConfigureAwait(false);
            return results.ToArray();
        }
        /// <summary>
        /// Drops the lists for every profile; the next unfiltered call for each profile re-reads
        /// its collection.
        /// </summary>
        public void ClearCache() {
            cacheAppFilterElements.Clear();
        }
    }
}
