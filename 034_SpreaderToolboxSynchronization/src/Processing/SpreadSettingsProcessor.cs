/*
 * Applies create, update and delete instructions for SpreadSetting objects from a machine profile
 * package to that profile's collection. Process opens the collection named by the package
 * Identifier and deletes the listed ids first. It then upserts the objects to create, followed by
 * the objects to update, after filtering each list down to the first object per id. Both lists go
 * through upsert, so a create for an existing id overwrites it and an update for a missing id
 * inserts it. The debug log compares the performed counts with the requested ones, and any
 * exception is logged and wrapped in a ProcessingException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using LiteDB.Async;
using Microsoft.Extensions.Logging;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Dtos;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization.Processing
{
    /// <summary>
    /// Processor that processes <see cref="SpreadSetting"/>-collections
    /// </summary>
    public sealed class SpreadSettingsProcessor : IProcessor<MachineProfileSynchronizationPackage>
    {
        private const string TYPE = nameof(SpreadSetting);

        private readonly IDatabaseRegistry databaseRegistry;
        private readonly ILogger logger;

        /// <summary>
        /// Initialize processor
        /// </summary>
        /// <param name="databaseRegistry">Registry to obtain source database from</param>
        /// <param name="logger">Logger to use for logging</param>
        public SpreadSettingsProcessor(IDatabaseRegistry databaseRegistry, ILoggerFactory logger)
        {
            this.databaseRegistry = databaseRegistry;
            this.logger = logger.CreateLogger("Sync");
        }

        /// <inheritdoc />
        public async Task Process(MachineProfileSynchronizationPackage item)
        {
            ICrudSyncDto<SpreadSetting> settings = item.SpreadSettings;

            try
            {
                var collection = databaseRegistry.GetOrOpenCollection<SpreadSetting>(item.Identifier);

                // Deletes run before the upserts, so an id that is both deleted and created in one
                // package is present afterwards.
                int deleted = await Delete(collection, settings.IdsToDelete).ConfigureAwait(false);

                // The create and update lists are deduplicated separately. An id found in both is
                // upserted twice, and the update list wins because it runs second.
                int created = await Upsert(collection, RemoveDuplicates(settings.ObjectsToCreate)).ConfigureAwait(false);

                int createdUpdates = await Upsert(collection, RemoveDuplicates(settings.ObjectsToUpdate)).ConfigureAwait(false);

                // The requested counts use the raw lists, duplicates included, with a null list
                // counting as 0. Ids [a, a, b] give toDelete 3, while deleted is at most 2.
                int toDelete = settings.IdsToDelete?.Count ?? 0;
                int toCreate = settings.ObjectsToCreate?.Count ?? 0;
                int toUpdate = settings.ObjectsToUpdate?.Count ?? 0;

                logger.LogDebug($"Deleted {deleted} and created {created + createdUpdates} items ({createdUpdates} marked as update) out of {toDelete} deletions, {toCreate} creates and {toUpdate} updates of type {TYPE} for {item.Identifier}");

            }
            catch (Exception ex)
            {
                string message = $"Failed to process {TYPE} crud instructions for {item.Identifier}";
                logger.LogError(message + ": " + ex.Message);
                throw new ProcessingException(message, ex);
            }
        }

        /// <summary>
        /// Lazy iterator with a fresh id set for each enumeration, keeping the first object for
        /// each id and dropping later ones. A null list yields an empty sequence, so Upsert never
        /// receives null from Process.
        /// </summary>
        private IEnumerable<SpreadSetting> RemoveDuplicates(IEnumerable<SpreadSetting>? items)
        {
            if (items is null) yield break;

            var knownIds = new HashSet<string>();

            foreach (var item in items)
            {
                if (knownIds.Add(item.id))
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// LiteDB enumerates the deduplicating iterator here, so the filtering happens during the
        /// upsert.
        /// </summary>
        private Task<int> Upsert(ILiteCollectionAsync<SpreadSetting> collection, IEnumerable<SpreadSetting>? items) 
            => collection.UpsertAsync(items);
        
        /// <summary>
        /// Returns 0 for a null or empty list without touching the collection. Because &amp;&amp;
        /// short-circuits, a repeated id fails the HashSet check and is never passed to DeleteAsync
        /// again. Only ids that DeleteAsync reports as removed are counted, so [a, a, x] with x
        /// absent gives 1.
        /// </summary>
        private async Task<int> Delete(ILiteCollectionAsync<SpreadSetting> collection, IReadOnlyCollection<string>? idsToDelete)
        {
            if (idsToDelete is null || idsToDelete.Count == 0)
            {
                return 0;
            }

            int count = 0;

            var knownIds = new HashSet<string>();

            foreach (string id in idsToDelete)
            {
                if (knownIds.Add(id) && await collection.DeleteAsync(id).ConfigureAwait(false))
                {
                    count++;
                }
            }

            return count;
        }
    }
}
