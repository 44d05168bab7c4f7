/*
 * Copies the contents of the legacy single database into the per-content-group databases of the
 * registry. Machine profiles and diaries go to each profile's group, while the user and file
 * entries go to the Basic group. Every machine profile id it sees is collected and marked
 * INITIALIZATION_REQUIRED through the content group info service. Afterwards the legacy database
 * is disposed and its files deleted, and the result asks for a reopen at the source version. Every
 * write goes through Upsert, so running it again over the same data overwrites records rather than
 * duplicating them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using LiteDB;
using SpreaderToolbox.Models.Intern;
using SpreaderToolbox.Synchronization;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Data.Migrations;
using SpreaderToolbox.Synchronization.Models;
using Unit_Conversion.Enums;

namespace SpreaderToolbox.Services.Database
{
    using User = Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.User;
    /// <summary>
    /// <para>
    /// The legacy migration should only be used once when the user gets
    /// the update that synchronizes everything. 
    /// What this migration does is taking the old Data-base "spreaderdb"
    /// and migrates it into the new DatabaseContainer. 
    /// All old content shall then be claimed as "Initial Synchronization" 
    /// By setting the needed ContentGroupInfos in the ContentGroupInfoService
    /// to SynchronizationState.Initial. 
    /// The new Synchronization-process will then download all diaries of that
    /// profile.
    /// </para>
    /// <para>
    /// After migration the file shall be deleted!
    /// </para>
    /// </summary>
    public sealed class LegacyMigration : IMigration
    {
        /// <summary>
        /// Registry of the target databases, which GetOrOpen uses to reach each content group's
        /// database.
        /// </summary>
        private readonly IDatabaseRegistry registry;
        private readonly IContentGroupInfoServiceSynchronous groupInfoService;

        public LegacyMigration(IDatabaseRegistry registry, IContentGroupInfoServiceSynchronous groupInfoService)
        {
            this.registry = registry;
            this.groupInfoService = groupInfoService; 
        }

        /// <summary>
        /// Matches only the legacy database identifier. The migration path is ignored.
        /// </summary>
        public bool CanMigrate(Identifiable identifier, MigrationPath path)
        {
            return identifier.Equals(LegacySyncBridge.LEGACY_DATABASE_IDENTIFIER);
        }

        public MigrationResult Migrate(ILiteDatabase database, DatabaseSet databaseSet, MigrationPath path)
        {
            using var migrationSection = API.Profiling.Profiler.Current.Step("Migrating legacy database");
            // Collects the distinct profile ids from machine profiles and from diaries. It later
            // decides which content groups need an initial sync.
            var profileIds = new HashSet<string>();

            using (var _ = migrationSection.Step("Migrating machine profiles"))
            {
                foreach (var machineProfile in database.GetCollection<MachineProfile>().FindAll())
                {
                    profileIds.Add(machineProfile.id);

                    // Legacy profiles with a null or empty unitType get the lower-cased name of
                    // MeasurementSystem.Metric.
                    if (string.IsNullOrEmpty(machineProfile.unitType))
                    {
                        machineProfile.unitType = MeasurementSystem.Metric.ToString().ToLower();
                    }

                    Upsert(machineProfile);
                }
            }

            using (var _ = migrationSection.Step("Migrating diaries"))
            {
                foreach (var diary in database.GetCollection<Diary>().FindAll())
                {
                    // HashSet.Add returns true only for an id not seen yet. A diary's embedded
                    // profile is therefore upserted only when no standalone profile or earlier
                    // diary already supplied it, and such a profile also gets the metric default.
                    if (profileIds.Add(diary.machineProfile.id))
                    {
                        if (string.IsNullOrEmpty(diary.machineProfile.unitType))
                        {
                            diary.machineProfile.unitType = MeasurementSystem.Metric.ToString().ToLower();
                        }
                        Upsert(diary.machineProfile);
                    }

                    Upsert(diary);
                }
            }

            using (var _ = migrationSection.Step("Migrating user"))
            {
                // Only the first user in the legacy collection is migrated, and nothing happens if
                // there is none.
                var user = database.GetCollection<User>().FindAll().FirstOrDefault();
                if (user != null)
                {
                    Upsert(user);
                }
            }

            using (var _ = migrationSection.Step("Migrating files"))
            {
                var basicDb = GetOrOpen(ContentGroup.Basic);
                foreach (var fileStoreInfo in database.GetCollection<FileStoreInfo>().FindAll())
                {
                    // A FileStoreInfo whose liteDBId has no stored file is skipped entirely, so
                    // neither its content nor its record is copied.
                    var fileInfo = database.FileStorage.FindById(fileStoreInfo.liteDBId);
                    if (fileInfo != null)
                    {
                        // The file is uploaded into the Basic database under the same id, filename
                        // and metadata it had in the legacy storage.
                        using var input = database.FileStorage.OpenRead(fileInfo.Id);
                        basicDb.FileStorage.Upload(fileInfo.Id, fileInfo.Filename, input, fileInfo.Metadata);
                        Upsert(fileStoreInfo);
                    }
                }
            }

            using (var _ = migrationSection.Step("Setting sync state"))
            {
                // Each collected profile id becomes a ContentGroupInfo in the
                // INITIALIZATION_REQUIRED state with a null third argument, and is stored one at a
                // time.
                foreach (var contentGroupInfo in profileIds.Select(RequireInitialSyncFor))
                {
                    groupInfoService.Store(contentGroupInfo);
                }
            }

            // The database is disposed before its set is deleted, so that nothing is still holding
            // it open while the delete runs.
            database.Dispose();
            databaseSet.Delete();

            // there is no path.To. afterwards this is an new database, 
            // which needs to be migrated into the latest schema
            return new MigrationResult(DatabaseTreatment.REOPEN, path.From);
        }

        /// <summary>
        /// Maps a profile id to the content group for that machine profile, in a state that
        /// requires initial synchronization.
        /// </summary>
        private static ContentGroupInfo RequireInitialSyncFor(string profileId)
        {
            return new ContentGroupInfo(
                ContentGroup.GetMachineProfile(profileId), 
                SynchronizationState.INITIALIZATION_REQUIRED, 
                null
            );
        }

        #region Migrate Classes from old Database into their respective db
        
        /// <summary>
        /// Each overload picks the content group for its type: a machine profile or diary goes to
        /// its profile's group, and the user or a file record goes to Basic.
        /// </summary>
        private void Upsert(MachineProfile machineProfile)
        {
            Upsert(ContentGroup.GetMachineProfile(machineProfile.id), machineProfile);
        }

        private void Upsert(Diary diary)
        {
            Upsert(ContentGroup.GetMachineProfile(diary.machineProfile.id), diary);
        }

        private void Upsert(User user)
        {
            Upsert(ContentGroup.Basic, user);
        }

        private void Upsert(FileStoreInfo file)
        {
            Upsert(ContentGroup.Basic, file);
        }

        /// <summary>
        /// Upserts into the collection named after T in the database of the given content group,
        /// opening that database through the registry if needed.
        /// </summary>
        private void Upsert<T>(Identifiable identifier, T item)
        {
            GetOrOpen(identifier).GetCollection<T>().Upsert(item);
        }

        /// <summary>
        /// Returns the raw LiteDB database behind the registry entry, which bypasses any wrapper
        /// logic of the registry's type.
        /// </summary>
        private ILiteDatabase GetOrOpen(Identifiable identifier)
        {
            return registry.GetOrOpen(identifier).UnderlyingDatabase;
        }

        #endregion
    }
}
