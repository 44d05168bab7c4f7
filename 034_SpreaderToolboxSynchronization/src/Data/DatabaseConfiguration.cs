/*
 * Holds the settings shared by every database the registry opens: the storage folder, schema
 * version, optional password and collation. The constructor creates the folder at once and falls
 * back to LiteDB's default collation when none is given.
 */
using LiteDB;
using SpreaderToolbox.Synchronization.IO;

namespace SpreaderToolbox.Synchronization.Data
{
    public sealed class DatabaseConfiguration : IDatabaseConfiguration
    {
        public DatabaseConfiguration(string basePath, int schemaVersion, string? encryptionKey = null, Collation? collation = null)
        {
            DirectoryUtils.EnsureExists(basePath);

            BasePath = basePath;
            SchemaVersion = schemaVersion;
            EncryptionKey = encryptionKey;
            Collation = collation ?? Collation.Default;
        }

        public string BasePath { get; }
        public int SchemaVersion { get; }
        public string? EncryptionKey { get; }
        public Collation Collation { get; }
    }
}
