/*
 * Groups the database files in a folder into sets per id: the primary "<id>.db" plus side files
 * named "<id>-….db". Find scans the folder once, groups file names by the id parsed from each
 * name, and yields only groups that contain the primary file. Get narrows this to one identifier
 * and insists on exactly one match. The registry uses these sets to move, delete and migrate a
 * database together with its side files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization.Data
{
    internal sealed class DatabaseSets
    {
        private const string FILE_SEARCH_PATTERN = $"*{DatabaseFileNaming.EXTENSION}";
        
        /// <summary>
        /// Hidden, read-only and system files are skipped, so such database files are never found,
        /// moved or deleted. Matching is case-sensitive and searches only the folder itself.
        /// </summary>
        private static readonly EnumerationOptions FILE_SEARCH_ENUMERATION_OPTIONS = new()
        {
            AttributesToSkip = FileAttributes.Directory | FileAttributes.Hidden | FileAttributes.ReadOnly | FileAttributes.System,
            IgnoreInaccessible = true,
            MatchCasing = MatchCasing.CaseSensitive,
            MatchType = MatchType.Simple,
            RecurseSubdirectories = false,
            ReturnSpecialDirectories = false,
        };

        private readonly string basePath;

        public DatabaseSets(string basePath)
        {
            this.basePath = basePath;
        }

        /// <summary>
        /// The folder is scanned only when the result is enumerated. File names that yield no id
        /// are ignored.
        /// </summary>
        internal IEnumerable<DatabaseSet> Find(string? pattern = null, string? path = null)
        {
            var allDatabaseFiles = new Dictionary<string, List<string>>();
            path ??= basePath;
            pattern ??= FILE_SEARCH_PATTERN;
            var files = new DirectoryInfo(path).EnumerateFiles(pattern, FILE_SEARCH_ENUMERATION_OPTIONS);
            foreach (var file in files)
            {
                var fileName = file.Name;
                var id = IdFromFileName(fileName);
                if (id is null)
                {
                    continue;
                }

                if (allDatabaseFiles.TryGetValue(id, out var databaseFiles))
                {
                    databaseFiles.Add(fileName);
                    continue;
                }

                allDatabaseFiles[id] = new List<string>() {fileName};
            }

            foreach (var (id, databaseFiles) in allDatabaseFiles)
            {
                var primaryFile = DatabaseFileNaming.FileNameFor(id);
                if (!databaseFiles.Contains(primaryFile))
                {
                    continue;
                }

                // Each set carries the folder it was found in, so moves and deletes act on that
                // folder.
                yield return new DatabaseSet(new Identifiable(id), path, databaseFiles);
            }
        }

        internal IEnumerable<DatabaseSet> Find(Identifiable identifier, string? path = null)
        {
            // The pattern "<id>*.db" also matches ids with that prefix, e.g. "ab" matches
            // "abc.db"; only the set whose id is the identifier belongs to it.
            return Find($"{identifier}{FILE_SEARCH_PATTERN}", path).Where(set => set.Identifier == identifier);
        }

        /// <summary>
        /// Throws FileNotFoundException for zero or several matches, for example when only side
        /// files exist for the id.
        /// </summary>
        internal DatabaseSet Get(Identifiable identifier, string? path = null)
        {
            var sets = Find(identifier, path).ToArray();
            if (sets.Length != 1)
            {
                throw new FileNotFoundException($"Excepted to find exactly a single database set for identifier {identifier} but found {sets.Length}");
            }

            return sets[0];
        }

        /// <summary>
        /// The id ends at the first '-' when that comes no later than the first '.', and otherwise
        /// at the first '.'. So "abc-1.db" gives "abc", "abc.db" gives "abc" and "a.b-c.db" gives
        /// "a". ".db" gives null because the id would be empty.
        /// </summary>
        private static string? IdFromFileName(string file)
        {
            var indexOfExtension = file.IndexOf('.', StringComparison.Ordinal);
            var indexOfInfix = file.IndexOf('-', StringComparison.Ordinal);
            var endOfIdIndex = indexOfInfix != -1 && indexOfInfix <= indexOfExtension ? indexOfInfix : indexOfExtension;
            if (endOfIdIndex <= 0)
            {
                return null;
            }
            
            return file.Substring(0, endOfIdIndex);
        }
    }
}
