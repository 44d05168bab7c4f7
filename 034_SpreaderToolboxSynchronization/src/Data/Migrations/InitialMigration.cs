using LiteDB;
using LiteDB.Engine;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization.Data.Migrations
{
    public sealed class InitialMigration : IMigration
    {
        public const int PRAGMAVALUE_TIMEOUT = 10;
        public const int CHECKPOINT_SIZE = 1000;
        
        public bool CanMigrate(Identifiable identifier, MigrationPath path)
        {
            return path.From == 0;
        }

        public MigrationResult Migrate(ILiteDatabase database, DatabaseSet databaseSet, MigrationPath path)
        {
            database.Pragma(nameof(Pragmas.TIMEOUT), PRAGMAVALUE_TIMEOUT);
            database.Pragma(nameof(Pragmas.CHECKPOINT), CHECKPOINT_SIZE);
            return new MigrationResult(DatabaseTreatment.PROCEED, path.To);
        }
    }
}
