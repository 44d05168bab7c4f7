/*
 * CanMigrate decides whether this step applies to an identifier and path; Migrate applies it to a
 * synchronous LiteDB database.
 */
using LiteDB;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization.Data.Migrations
{
    public interface IMigration
    {
        bool CanMigrate(Identifiable identifier, MigrationPath path);
        MigrationResult Migrate(ILiteDatabase database, DatabaseSet databaseSet, MigrationPath path);
    }
}
