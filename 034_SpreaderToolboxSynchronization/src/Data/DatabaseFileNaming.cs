/*
 * Maps an identifier to its primary database file name, "<id>.db", and to its full path under a
 * base folder, optionally inside a subfolder. For id "abc" and subfolder "create" the path is
 * base/create/abc.db.
 */
using System.IO;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization.Data
{
    internal static class DatabaseFileNaming
    {
        public const string EXTENSION = ".db";

        public static string PathTo(string basePath, Identifiable identifier, string? subDirectory = null)
        {
            if (subDirectory is not null)
            {
                return Path.Combine(basePath, subDirectory, FileNameFor(identifier.Id));
            }

            return Path.Combine(basePath, FileNameFor(identifier.Id));
        }

        public static string FileNameFor(string identifier)
        {
            return $"{identifier}{EXTENSION}";
        }
    }
}
