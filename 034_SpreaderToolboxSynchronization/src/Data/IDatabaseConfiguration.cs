/*
 * Settings the registry reads when naming, opening, encrypting and migrating database files.
 */
using LiteDB;

namespace SpreaderToolbox.Synchronization.Data
{
    public interface IDatabaseConfiguration
    {
        string BasePath { get; }
        
        string? EncryptionKey { get; }
        
        int SchemaVersion { get; }
        
        Collation Collation { get; }
    }
}
