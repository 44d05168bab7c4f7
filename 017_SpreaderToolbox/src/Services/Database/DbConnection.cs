/*
 * Builds the database configuration used to open the app's databases, pairing a base folder path
 * with the current schema version and the encryption key. The folder overload resolves a system
 * special folder to its path first.
 */
using SpreaderToolbox.Synchronization.Data;
using System;

namespace SpreaderToolbox.Services.Database
{
    /// <summary>
    /// Describes a Database Connection with all the necessary information
    /// </summary>
    public static class DbConnection
    {
        public const string ENCRYPTION_KEY = "<DB_ENCRYPTION_KEY>";

        public const int CURRENT_VERSION_SCHEMA = 3;
        public static IDatabaseConfiguration CreateConfiguration(string basePath)
        {
            return new DatabaseConfiguration(basePath, CURRENT_VERSION_SCHEMA, ENCRYPTION_KEY);
        }

        /// <summary>
        /// Resolves the special folder with Environment.GetFolderPath and then delegates to the
        /// string overload, so both overloads share the same schema version and key.
        /// </summary>
        public static IDatabaseConfiguration CreateConfiguration(Environment.SpecialFolder folder)
        {
            var path = Environment.GetFolderPath(folder);
            return CreateConfiguration(path);
        }
    }
}
