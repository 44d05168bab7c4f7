/*
 * Reads and writes spread settings across several databases obtained from the database registry. A
 * search by id checks the Basic database first, then the QR database, then the database of each
 * machine profile, and returns the first match. Custom QR settings sit in a separate database that
 * only GetOneCustomById searches. Ids are compared without regard to case. Before a bulk insert or
 * a filtered read, a non-unique index on the material test id is ensured on the collections
 * involved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using LiteDB.Async;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Models;
using SpreaderToolbox.QR;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Services.ModelServices
{
    public class SpreadSettingService : ISpreadSettingService
    {
        private readonly IDatabaseRegistry databaseRegistry;

        public SpreadSettingService(IDatabaseRegistry databaseRegistry)
        {
            this.databaseRegistry = databaseRegistry;
        }

        private ILiteCollectionAsync<SpreadSetting> GetCollection(Identifiable identifiable)
        {
            // Uses GetOrOpen, so asking for an identifiable returns its database through the
            // registry each time a collection is needed.
            return databaseRegistry.GetOrOpen(identifiable).GetCollection<SpreadSetting>();
        }

        private ILiteCollectionAsync<SpreadSetting> GetCustomCollection()
        {
            return databaseRegistry.GetOrOpen(SpreaderContentGroup.QrCustoms).GetCollection<SpreadSetting>();
        }

        private IReadOnlyList<ILiteCollectionAsync<SpreadSetting>> GetAllCollections()
        {
            // The order here is the search priority used by GetOneById: Basic, then QR, then the
            // machine profiles.
            var collections = new List<ILiteCollectionAsync<SpreadSetting>>
            {
                GetCollection(ContentGroup.Basic),
                GetCollection(Constants.QrIdent)
            };

            // Adds one collection for every registered identifiable that
            // ContentGroup.IsMachineProfile accepts.
            foreach (var machineProfile in databaseRegistry.GetAllIdentifiables().Where(ContentGroup.IsMachineProfile))
            {
                collections.Add(GetCollection(machineProfile));
            }

            return collections;
        }

        public async Task CreateManySpreadSetting(List<SpreadSetting> spreadSetting)
        {
            // Indexes are ensured on every collection, not only the Basic one that receives the
            // insert.
            await EnsureIndexes().ConfigureAwait(false);
            await GetCollection(ContentGroup.Basic).InsertAsync(spreadSetting).ConfigureAwait(false);
        }

        public async Task<SpreadSetting> GetOneById(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            // Built once and reused for each collection; matching ignores case, so "AB" and "ab"
            // are the same setting.
            var idExpression = (global::System.Linq.Expressions.Expression<global::System.Func<SpreadSetting, bool>>)(s => s.id.Equals(id, StringComparison.OrdinalIgnoreCase));
            foreach (var collection in GetAllCollections())
            {
                // Stops at the first collection that holds the id, so a setting in Basic hides one
                // with the same id in a machine profile.
                var dbItem = await collection.FindOneAsync(idExpression).ConfigureAwait(false);
                if (dbItem != null)
                {
                    return dbItem;
                }
            }
            return null;
        }

        public async Task<SpreadSetting> GetOneCustomById(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            // The custom collection is not part of GetAllCollections, so custom settings are found
            // only here.
            ILiteCollectionAsync<SpreadSetting> collection = GetCustomCollection();
            var idExpression = (global::System.Linq.Expressions.Expression<global::System.Func<SpreadSetting, bool>>)(s => s.id.Equals(id, StringComparison.OrdinalIgnoreCase));
            var dbItem = await collection.FindOneAsync(idExpression).ConfigureAwait(false);
            if (dbItem != null)
            {
                return dbItem;
            }

            return null;
        }

        public async Task<IEnumerable<SpreadSetting>> GetSpreadSettings(Identifiable identifiable, global::System.Linq.Expressions.Expression<global::System.Func<SpreadSetting, bool>> findExpression = null)
        {
            var collection = GetCollection(identifiable);
            await EnsureIndexes(collection).ConfigureAwait(false);
            // A null expression returns every setting in the collection.
            return findExpression == null ? await collection.FindAllAsync().ConfigureAwait(false) : await collection.FindAsync(findExpression).ConfigureAwait(false);
        }

        public Task DeleteSpreadSetting(Identifiable identifiable, string id)
        {
            // Deletes every setting with a case-insensitive id match, and only in the given
            // database.
            return GetCollection(identifiable).DeleteManyAsync(s => s.id.Equals(id, StringComparison.OrdinalIgnoreCase));
        }

        private async Task EnsureIndexes()
        {
            // Index creation runs on all collections at once, and the task completes when the last
            // one finishes.
            await Task.WhenAll(GetAllCollections().Select(EnsureIndexes)).ConfigureAwait(false);
        }
        private async Task EnsureIndexes(Identifiable identifiable)
        {
            await EnsureIndexes(GetCollection(identifiable)).ConfigureAwait(false);
        }

        private async Task EnsureIndexes(ILiteCollectionAsync<SpreadSetting> collection)
        {
            // The final false makes the "mtidx" index non-unique, since many settings can share
            // one material test.
            await collection.EnsureIndexAsync(
                "mtidx", 
                setting => setting.materialTest.id, 
                false).ConfigureAwait(false);
        }
    }
}
