/*
 * Provides machine type sets, serving them from the local Basic database and fetching them from
 * the REST service when none is stored, when the stored one is outdated, or when a refresh is
 * forced. A fetched set replaces the stored sets of the same type and is inserted with a new id.
 * If the Basic database does not exist, the lookups return null or an empty list and the writes do
 * nothing. Errors during a lookup are sent as crash reports, and the caller gets whichever set is
 * already at hand instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using LiteDB.Async;
using SpreaderToolbox.API;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.DependencyServices.RestInterfaces;
using SpreaderToolbox.Models.Intern.EnhancedCommonTypes;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Services.ModelServices
{
    public class MachineTypeModelService : IMachineTypeModelService
    {
        private readonly IMachineTypeRestService machineTypeRestService;
        private readonly IDatabaseRegistry databaseRegistry;
        private readonly IReportService reportService;

        /// <summary>
        /// Stored sets with a version below this are treated as outdated and refetched; Insert
        /// raises every new set to at least this version.
        /// </summary>
        private const int MIN_VERSION = 1;

        public MachineTypeModelService(IApiFactory apis, IDatabaseRegistry databaseRegistry, IReportService reportService)
        {
            machineTypeRestService = apis.Create<IMachineTypeRestService>();
            this.databaseRegistry = databaseRegistry;
            this.reportService = reportService;
        }

        private ILiteCollectionAsync<MachineTypeSetEnhanced> GetCollection()
        {
            // Returns null instead of opening anything when the Basic database is absent, and
            // every caller checks for that.
            return !databaseRegistry.Exists(ContentGroup.Basic) ? null : databaseRegistry.GetOrOpenCollection<MachineTypeSetEnhanced>(ContentGroup.Basic);
        }

        public async Task<MachineTypeSetEnhanced> GetMachineTypeSet(string machineType, bool forceSync = false, CancellationToken cancellationToken = default)
        {
            MachineTypeSetEnhanced machineTypeSet = null;
            MachineTypeSetEnhanced storedSet = null;

            try
            {
                // A null or empty type returns null before the database or the network is used.
                if (string.IsNullOrEmpty(machineType))
                {
                    return null;
                }

                var collection = GetCollection();
                if (collection == null)
                {
                    return null;
                }

                var filterExpression = FilterMachineByType(machineType);
                machineTypeSet = await collection.FindOneAsync(filterExpression).ConfigureAwait(false);

                // A forced sync or an outdated version deletes every stored set for this type once
                // the refetch succeeds, so only one fresh copy remains after the refetch.
                if (machineTypeSet != null && (machineTypeSet.version < MIN_VERSION || forceSync))
                {
                    storedSet = machineTypeSet;
                    machineTypeSet = null;
                }

                // An up-to-date stored set is returned without any network call.
                if (machineTypeSet != null)
                {
                    return machineTypeSet;
                }

                machineTypeSet = await machineTypeRestService.GetByMachineType(machineType, cancellationToken).ConfigureAwait(false);
                // When the server returns nothing, the old stored set is still returned, even if
                // it is outdated, so the caller is never left with nothing while a local copy
                // exists.
                if (machineTypeSet == null)
                {
                    return storedSet;
                }

                if (storedSet != null)
                {
                    await collection.DeleteManyAsync(filterExpression).ConfigureAwait(false);
                }

                await Insert(machineTypeSet);
                return machineTypeSet;
            }
            catch (Exception e)
            {
                Dictionary<string, string> additionalData = new Dictionary<string, string>();
                additionalData.Add("current_machine_type", machineType);
                additionalData.Add("current_machine_type_force", forceSync.ToString());
                additionalData.Add("exception_point", "get_machine_type_set");

                reportService.SendCrashReport(e, additionalData);

                // Prefers a set already fetched, for example when the insert failed after a
                // successful fetch, and otherwise falls back to the stored copy.
                return machineTypeSet ?? storedSet;
            }
        }

        public async Task<IEnumerable<MachineTypeSetEnhanced>> GetAllMachineTypes()
        {
            var collection = GetCollection();
            if (collection == null)
            {
                return Array.Empty<MachineTypeSetEnhanced>();
            }

            // Every stored set has an id from Insert, so this filter returns all sets; a null
            // result becomes an empty array.
            var machinesTypeSet = await collection.FindAsync(x => x.id != null) ?? Array.Empty<MachineTypeSetEnhanced>();
            return machinesTypeSet;
        }

        public async Task InsertMachineTypeSet(MachineTypeSetEnhanced machineTypeSetEnhanced, bool overrideOld = false)
        {
            var collection = GetCollection();
            if (collection == null)
            {
                return;
            }

            var filterExpression = FilterMachineByType(machineTypeSetEnhanced.machineType.type);

            // With overrideOld, all sets of this type are replaced by the given one; otherwise it
            // is only inserted when no set of its type is stored yet.
            if (overrideOld)
            {
                await collection.DeleteManyAsync(filterExpression).ConfigureAwait(false);

                await Insert(machineTypeSetEnhanced).ConfigureAwait(false);
                return;
            }

            if (await collection.FindOneAsync(filterExpression).ConfigureAwait(false) == null)
            {
                await Insert(machineTypeSetEnhanced).ConfigureAwait(false);
            }
        }

        public Task DeleteMachineTypeById(string id)
        {
            // With no collection the conditional call yields null, and the coalesce turns that
            // into a completed task so callers can always await.
            return GetCollection()?.DeleteManyAsync(x => x.id.Equals(id)) ?? Task.CompletedTask;
        }

        private static Expression<Func<MachineTypeSetEnhanced, bool>> FilterMachineByType(string machineType)
        {
            // The same filter is used both to find and to delete sets, so both match sets by the
            // same type string.
            return set => set.machineType.type.Equals(machineType);
        }

        private Task Insert(MachineTypeSetEnhanced set)
        {
            var collection = GetCollection();
            if (collection == null)
            {
                return Task.CompletedTask;
            }

            // Each insert gets a fresh GUID id, overwriting any id the set already carried.
            set.id = Guid.NewGuid().ToString();
            if (set.version < 1)
            {
                set.version = 1;
            }

            return collection.InsertAsync(set);
        }
    }
}
