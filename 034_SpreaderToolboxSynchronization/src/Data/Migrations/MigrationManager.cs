/*
 * Chains several migrations into one. Migrate offers the current path to each migration in list
 * order. A migration that accepts it runs, and the version it reached is written to USER_VERSION
 * and becomes the new start of the path. The loop stops early on SKIP or an empty path. Afterwards
 * the stored version must equal the target, even after a SKIP, or MigrationFailedException is
 * thrown.
 */
using System.Collections.Generic;
using System.Linq;
using LiteDB;
using LiteDB.Engine;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization.Data.Migrations
{
    public sealed class MigrationManager : IMigration
    {
        private readonly IMigration[] migrations;

        public MigrationManager(IEnumerable<IMigration> migrations)
        {
            this.migrations = migrations.ToArray();
        }

        public MigrationManager(params IMigration[] migrations)
            : this(migrations as IEnumerable<IMigration>)
        {
        }

        public bool CanMigrate(Identifiable identifier, MigrationPath path)
        {
            return migrations.Any(migration => migration.CanMigrate(identifier, path));
        }

        /// <summary>
        /// Each migration is offered the path at most once, in array order, so one that applies
        /// only after a later migration has run is never revisited. For example, on 0 to 2
        /// InitialMigration records version 2 and the path becomes 2 to 2.
        /// </summary>
        public MigrationResult Migrate(ILiteDatabase database, DatabaseSet databaseSet, MigrationPath path)
        {
            var treatment = DatabaseTreatment.PROCEED;
            foreach (var migration in migrations)
            {
                var result = Migrate(migration, database, databaseSet, path, treatment);
                if (result is null)
                {
                    continue;
                }
                (path, treatment) = (result.Value.path, result.Value.treatment);
                if (treatment == DatabaseTreatment.SKIP || path.IsEmpty)
                {
                    break;
                }
            }

            // This also fails when no migration accepted the path at all, because USER_VERSION is
            // then unchanged.
            if (database.Pragma(nameof(Pragmas.USER_VERSION)) != path.To)
            {
                throw new MigrationFailedException($"Unable to migrate along {path} as there's no migration available");
            }

            return new MigrationResult(treatment, path.To);
        }

        private static (MigrationPath path, DatabaseTreatment treatment)? Migrate(IMigration migration, ILiteDatabase database, DatabaseSet databaseSet, MigrationPath path, DatabaseTreatment treatment)
        {
            if (!migration.CanMigrate(databaseSet.Identifier, path))
            {
                return null;
            }

            var result = migration.Migrate(database, databaseSet, path);

            // The reached version is written before the next migration runs.
            database.Pragma(nameof(Pragmas.USER_VERSION), result.VersionReached);
            path = new MigrationPath(result.VersionReached, path.To);
            // PROCEED is the enum's default value and leaves the running treatment unchanged, so
            // an earlier REOPEN survives later PROCEED results.
            if (result.SubsequentTreatment != default)
            {
                treatment = result.SubsequentTreatment;
            }

            return (path, treatment);
        }
    }
}
