/*
 * Supplies Translation records from the Basic content-group database through the injected
 * registry, filtered by an optional predicate or unfiltered.
 */
using Selviria.SelmeRo.CommonTypes.Public.System;
using LiteDB.Async;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Models;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace SpreaderToolbox.Services.ModelServices
{
    public class TranslationService : ITranslationService
    {
        private readonly IDatabaseRegistry databaseRegistry;

        public TranslationService(IDatabaseRegistry databaseRegistry)
        {
            this.databaseRegistry = databaseRegistry;
        }

        public Task<IEnumerable<Translation>> GetTranslations(Expression<global::System.Func<Translation, bool>>? filter = null)
        {
            // GetCollection without a name argument lets LiteDB derive the collection name from
            // the Translation type.
            ILiteCollectionAsync<Translation> collection = databaseRegistry.GetOrOpen(ContentGroup.Basic).GetCollection<Translation>();

            if (filter != null)
            {
                // The expression goes to LiteDB, which runs it as a query instead of evaluating it
                // in memory.
                return collection.FindAsync(filter);
            }
            else
            {
                return collection.FindAllAsync();
            }
        }
    }
}
