/*
 * Looks up WorkingWidthLookupObject records in the Basic content-group database, returning every
 * stored record when no filter is given and only the matching ones otherwise.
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
    public class WorkingWidthLookUpService : IWorkingWidthLookUpService
    {
        private readonly IDatabaseRegistry databaseRegistry;

        public WorkingWidthLookUpService(IDatabaseRegistry databaseRegistry)
        {
            this.databaseRegistry = databaseRegistry;
        }

        public Task<IEnumerable<WorkingWidthLookupObject>> GetWorkingWidthLookUpObjects(Expression<global::System.Func<WorkingWidthLookupObject, bool>>? filter = null)
        {
            ILiteCollectionAsync<WorkingWidthLookupObject> collection = databaseRegistry.GetOrOpen(ContentGroup.Basic).GetCollection<WorkingWidthLookupObject>();

            // Null is the parameter's default, so a caller that passes nothing gets the whole
            // collection.
            if (filter != null)
            {
                return collection.FindAsync(filter);
            }
            else
            {
                // The task yields every document in the collection, and nothing here limits how
                // many are returned.
                return collection.FindAllAsync();
            }
        }
    }
}
