/*
 * Keeps one open LiteDB instance per identifier and manages the database files behind them.
 * GetOrOpen opens a database on first use through Open, which opens the file, runs any schema
 * migration and retries; if every attempt fails it deletes the files. Later calls get the cached
 * instance. The databases dictionary is both the cache and the lock, and every path that disposes
 * a cached instance (Close, Delete, CreateFromStream, Dispose) removes it from the dictionary
 * first. File groups are found, moved and deleted through DatabaseSets, so side files that share
 * an id go with the primary file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LiteDB;
using LiteDB.Engine;
using LiteDB.Async;
using Microsoft.Extensions.Logging;
using SpreaderToolbox.Synchronization.Data.Migrations;
using SpreaderToolbox.Synchronization.IO;
using SpreaderToolbox.Synchronization.Models;
using SpreaderToolbox.Synchronization.Processing;

namespace SpreaderToolbox.Synchronization.Data
{
    public sealed class DatabaseRegistry : IDatabaseRegistry, IDisposable, IIdentifiableDiscovery
    {
        /// <summary>
        /// Attempt count for Open. A REOPEN result from migration uses up an attempt just as a
        /// failure does.
        /// </summary>
        private const byte OPEN_ATTEMPTS = 3;

        private readonly IDatabaseConfiguration configuration;
        private readonly IMigration migration;
        private readonly ILogger logger;
        private readonly DatabaseSets sets;

        /// <summary>
        /// Cache of open databases, keyed by identifier equality. It is also the lock object for
        /// every read and write of the cache. Values are null where migration answered SKIP.
        /// </summary>
        private readonly Dictionary<Identifiable, ILiteDatabaseAsync> databases = new();

        public DatabaseRegistry(IDatabaseConfiguration configuration, IMigration migration, ILoggerFactory logger)
        {
            this.configuration = configuration;
            this.migration = migration;
            this.logger = logger.CreateLogger("Sync");

            sets = new DatabaseSets(configuration.BasePath);
        }

        public bool Exists(Identifiable identifier)
        {
            return File.Exists(PathTo(identifier));
        }

        /// <summary>
        /// Opening and migration run inside the lock, so a slow open holds up all other cache
        /// access until it finishes. A failed open throws and caches nothing, so the next call
        /// tries again.
        /// </summary>
        public ILiteDatabaseAsync GetOrOpen(Identifiable identifier)
        {
            lock (databases)
            {
                if (!databases.TryGetValue(identifier, out var database))
                {
                    database = databases[identifier] = Open(identifier);
                }

                return database;
            }
        }

        /// <summary>
        /// EnsureIndex runs on every call, not only when the database is first opened.
        /// </summary>
        public ILiteCollectionAsync<T> GetOrOpenCollection<T>(Identifiable identifier)
        {
            var collection = GetOrOpen(identifier).GetCollection<T>();
            EnsureIndex(collection);
            return collection;
        }

        /// <summary>
        /// Only the concrete LiteCollectionAsync wrapper exposes the underlying collection. For
        /// element types assignable to IDbRefLite it ensures a non-unique index on the "id" field;
        /// every other case gets no index.
        /// </summary>
        private static void EnsureIndex<T>(ILiteCollectionAsync<T> collection)
        {
            if (collection is LiteCollectionAsync<T> liteCollection)
            {
                var collectionType = typeof(T);
                if (typeof(Selviria.SelmeRo.CommonTypes.Public.Common.Interfaces.IDbRefLite).IsAssignableFrom(collectionType))
                {
                    liteCollection.UnderlyingCollection.EnsureIndex("id", false);
                }
            }
        }

        /// <summary>
        /// Never opens anything. It returns null when the file is missing, when the database has
        /// not been opened yet, or when a SKIP result left null in the cache.
        /// </summary>
        public ILiteDatabaseAsync? TryGet(Identifiable identifier)
        {
            if (!Exists(identifier))
            {
                return null;
            }

            lock (databases)
            {
                databases.TryGetValue(identifier, out var database);
                return database;
            }
        }

        public void Close(Identifiable identifier)
        {
            lock (databases)
            {
                DoClose(identifier);
            }
        }

        /// <summary>
        /// Imports a database from a stream. The bytes land in the "create" work folder, a trial
        /// open checks them, and then any existing files for the identifier are replaced. The
        /// stream is read from its current position to the end and is not disposed here.
        /// </summary>
        public async Task CreateFromStream(Identifiable identifiable, Stream stream)
        {
            var workPath = PathTo(identifiable, "create");
            var workDirectory = Path.GetDirectoryName(workPath)!;
            DirectoryUtils.EnsureExists(workDirectory);

            // firstly we copy the file from the stream to the newly created work directory
            await using (var file = File.Create(workPath))
            {
                await stream.CopyToAsync(file).ConfigureAwait(false);
            }

            // The trial open is writable, so a collation mismatch rebuilds the work file at this
            // point. The instance is disposed at the end of the try block, before the file is
            // moved.
            try
            {
                // try opening the new database file and do a some very basic verification for corruption
                using var _ = DoOpen(workPath, false);
            }
            catch (Exception exception)
            {
                // if checks fail delete the file and give up
                File.Delete(workPath);
                throw new ProcessingException("Unable to open database file imported from given stream", exception);
            }

            // now replace any existing database set with the new one
            lock (databases)
            {
                // The cached instance is disposed before its files go, so a later GetOrOpen
                // reopens from the imported file.
                DoClose(identifiable);

                // Deletes every set with this id in the base folder, side files included.
                foreach (var set in sets.Find(identifiable))
                {
                    set.Delete();
                }

                // Takes the work set, meaning the primary file plus any side files for this id in
                // the work folder, and moves it into the base folder.
                sets.Get(identifiable, workDirectory).Move(configuration.BasePath);
            }
        }

        /// <summary>
        /// Scans the base folder lazily, on enumeration. Ids whose primary file is missing are not
        /// reported.
        /// </summary>
        public IEnumerable<Identifiable> GetAllIdentifiables()
        {
            return sets.Find().Select(set => set.Identifier);
        }

        /// <summary>
        /// The cached instance is closed first. DatabaseSets.Get then throws FileNotFoundException
        /// if no set with a primary file exists.
        /// </summary>
        public void Delete(Identifiable identifier)
        {
            lock (databases)
            {
                DoClose(identifier);
                var set = sets.Get(identifier);
                set.Delete();
            }
        }

        /// <summary>
        /// Each failed attempt disposes the partly opened instance and keeps its exception. For
        /// example, migration answering REOPEN and then PROCEED returns a wrapped instance on the
        /// second attempt. When all three attempts end without a return, including three REOPEN
        /// results in a row, the files are deleted and a DatabaseOpeningException carries every
        /// collected exception.
        /// </summary>
        private ILiteDatabaseAsync Open(Identifiable identifier)
        {
            var path = PathTo(identifier);
            var exceptions = new List<Exception>();
            for (var i = 0; i < OPEN_ATTEMPTS; i++)
            {
                ILiteDatabase? nonAsyncDatabase = null;
                try
                {
                    nonAsyncDatabase = DoOpen(path, false);
                    var results = MigrateIfRequired(nonAsyncDatabase, identifier);
                    switch (results.SubsequentTreatment)
                    {
                        case DatabaseTreatment.REOPEN:
                        {
                            nonAsyncDatabase.Dispose();
                            continue;
                        }
                        case DatabaseTreatment.PROCEED:
                        {
                            return new LiteDatabaseAsync(nonAsyncDatabase);
                        }
                        case DatabaseTreatment.SKIP:
                        {
                            // SKIP yields null, which GetOrOpen caches. DoClose and Dispose both
                            // tolerate null entries.
                            return null!;
                        }
                        default:
                        {
                            throw new ArgumentOutOfRangeException($"Don't known how to handle unknown {nameof(MigrationResult.SubsequentTreatment)} value of {results.SubsequentTreatment}");
                        }
                    }
                }
                catch (Exception exception)
                {
                    nonAsyncDatabase?.Dispose();
                    exceptions.Add(exception);
                    logger.LogError("Failed to open database file {identifier}: {exception}", identifier, exception);
                }
            }

            // Deletion here is best effort and only logs its own errors, so the exception thrown
            // next is always the opening failure.
            HandleOpenFailed(identifier);
            var message = $"Failed to open the database file {identifier.Id} at path {path} after {OPEN_ATTEMPTS} attempts, even after trying to repair things";
            logger.LogCritical(message);
            throw new DatabaseOpeningException(message, exceptions);
        }

        private MigrationResult MigrateIfRequired(ILiteDatabase database, Identifiable identifier)
        {
            if (IsReadOnly(identifier))
            {
                return default;
            }

            var userVersion = database.Pragma(nameof(Pragmas.USER_VERSION));
            if (userVersion == configuration.SchemaVersion)
            {
                return default;
            }

            var path = new MigrationPath(userVersion, configuration.SchemaVersion);
            return migration.Migrate(database, sets.Get(identifier), path);
        }

        private static bool IsReadOnly(Identifiable identifier)
        {
            return ContentGroup.IsAppFilterElement(identifier);
        }

        /// <summary>
        /// Any LiteException while opening is treated as a collation mismatch and answered with a
        /// rebuild. A failure inside the rebuild propagates to the caller.
        /// </summary>
        private ILiteDatabase DoOpen(string path, bool readOnly)
        {
            var connectionString = NewConnectionString(path, readOnly);
            try
            {
                return new LiteDatabase(connectionString);
            }
            catch (LiteException)
            {
                // this can happen if the database version is incompatible due to its collation
                // just rebuild the database with the configured collation
                return RebuildWithCollation(connectionString);
            }
        }

        /// <summary>
        /// Every instance uses a direct connection with the configured password and collation.
        /// </summary>
        private ConnectionString NewConnectionString(string path, bool readOnly)
        {
            return new ConnectionString(path)
            {
                ReadOnly = readOnly,
                Connection = ConnectionType.Direct,
                Password = configuration.EncryptionKey,
                Collation = configuration.Collation
            };
        }

        /// <summary>
        /// Clears the collation on the passed connection string so the file opens without the
        /// configured one. It then rebuilds the file in place with the configured password and
        /// collation, and the returned instance stays open on the rebuilt file.
        /// </summary>
        private ILiteDatabase RebuildWithCollation(ConnectionString connectionString)
        {
            connectionString.Collation = null;
            var database = new LiteDatabase(connectionString);
            database.Rebuild(new LiteDB.Engine.RebuildOptions()
            {
                Password = configuration.EncryptionKey,
                Collation = configuration.Collation,
            });
            return database;
        }

        private void HandleOpenFailed(Identifiable identifier)
        {
            try
            {
                // Get throws when no primary file exists. That is caught and logged like any other
                // deletion error.
                var set = sets.Get(identifier);
                set.Delete();
            }
            catch (Exception exception)
            {
                logger.LogError($"Failed to delete database file {identifier} in response to being unable to open it: {exception}");
            }
        }

        /// <summary>
        /// Callers must already hold the databases lock. The entry is removed before disposal, so
        /// it is gone even if Dispose throws.
        /// </summary>
        private void DoClose(Identifiable identifier)
        {
            if (databases.Remove(identifier, out var database))
            {
                database?.Dispose();
            }
        }

        private string PathTo(Identifiable identifier, string? subDirectory = null)
        {
            return DatabaseFileNaming.PathTo(configuration.BasePath, identifier, subDirectory);
        }

        /// <summary>
        /// Takes a snapshot and clears the cache under the lock, then disposes the instances
        /// outside it so slow disposals don't hold the lock.
        /// </summary>
        public void Dispose()
        {
            IEnumerable<ILiteDatabaseAsync> databasesToDispose;
            lock (databases)
            {
                databasesToDispose = databases.Values.ToArray();
                databases.Clear();
            }

            foreach (var database in databasesToDispose)
            {
                database?.Dispose();
            }
        }
    }
}
