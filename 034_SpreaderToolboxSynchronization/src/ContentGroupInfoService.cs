/*
 * Reads and writes the synchronization state and last synchronization time of each content group
 * as a DatabaseInfoDto record, in a database obtained from the registry. DatabaseInfoFor decides
 * where each group lives: the daily check group has no database of its own and is kept as record 2
 * in the Basic database, while every other group is record 1 in its own database. The async and
 * synchronous store methods upsert the same mapped record.
 */
using System;
using System.Threading.Tasks;
using LiteDB;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Dtos;
using SpreaderToolbox.Synchronization.Models;

using static SpreaderToolbox.Synchronization.Models.ContentGroup;

namespace SpreaderToolbox.Synchronization
{
    public sealed class ContentGroupInfoService
        : IContentGroupInfoService,
        IContentGroupInfoServiceSynchronous
    {
        /// <summary>
        /// Record ids inside a group's database; two ids let the Basic database hold both its own
        /// record and the daily check record.
        /// </summary>
        private const int DTOID_DEFAULT = 1;
        private const int DTOID_DAILYCHECK = 2;

        public ContentGroupInfoService(IDatabaseRegistry databaseRegistry)
            => this.databaseRegistry = databaseRegistry;

        public async Task<ContentGroupInfo> LoadAsync(Identifiable group)
        {
            var (databaseIdentifier, dtoId) = DatabaseInfoFor(group);

            // A missing database means the group was never synchronized, so initialization is
            // required and no timestamp is known.
            if (!databaseRegistry.Exists(databaseIdentifier))
            {
                return new ContentGroupInfo(
                    group,
                    SynchronizationState.INITIALIZATION_REQUIRED,
                    null
                );
            }

            DatabaseInfoDto info = await databaseRegistry.GetOrOpenCollection<DatabaseInfoDto>(databaseIdentifier)
                .FindByIdAsync(dtoId)
                .ConfigureAwait(false);

            // An existing database without an info record is treated as current, but with no known
            // synchronization time.
            if (info == null)
            {
                return new ContentGroupInfo(
                    group,
                    SynchronizationState.CURRENT,
                    null
                );
            }

            return Map(group, info);
        }

        public Task StoreAsync(ContentGroupInfo info)
        {
            var (databaseIdentifier, id) = DatabaseInfoFor(info.Identifier);

            return databaseRegistry.GetOrOpenCollection<DatabaseInfoDto>(databaseIdentifier)
                .UpsertAsync(Map(info, id));
        }

        public void Store(ContentGroupInfo info)
        {
            (Identifiable databaseId, int id) = DatabaseInfoFor(info.Identifier);

            // Unlike StoreAsync, this goes through the underlying LiteDB database directly and
            // writes synchronously.
            var connection = databaseRegistry.GetOrOpen(databaseId);
            var collection = connection.UnderlyingDatabase.GetCollection<DatabaseInfoDto>();

            collection.Upsert(Map(info, id));
        }

        private static ContentGroupInfo Map(Identifiable group, DatabaseInfoDto info)
            => new ContentGroupInfo(
                group,
                info.ContentState,
                info.LastSynchronizedAt
            );

        /// <summary>
        /// A missing timestamp selects the two-argument constructor, so the record is written
        /// without a synchronization time.
        /// </summary>
        private static DatabaseInfoDto Map(ContentGroupInfo info, int id)
            => info.LastSynchronizedAt == null
                ? new DatabaseInfoDto(id, info.ContentState)
                : new DatabaseInfoDto(id, info.ContentState, info.LastSynchronizedAt.Value);

        /// <summary>
        /// This method maps a virtual content group identifier to the database connection it actually
        /// belongs to.
        /// </summary>
        internal static (Identifiable, int) DatabaseInfoFor(Identifiable identifier)
        {
            // Example: DailyCheck maps to (Basic, 2), Basic maps to (Basic, 1), and any other
            // group maps to itself with id 1.
            if (identifier.Equals(ContentGroup.DailyCheck))
            {
                return (ContentGroup.Basic, DTOID_DAILYCHECK);
            }

            return (identifier, DTOID_DEFAULT);
        }

        private readonly IDatabaseRegistry databaseRegistry;
    }
}
