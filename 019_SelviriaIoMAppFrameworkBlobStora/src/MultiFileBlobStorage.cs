/*
 * Stores each blob as its own file in a base directory. The file name is a string form of the
 * SHA-1 hash of the contents, a dash, then the blob name, and entry names are recovered by
 * stripping that prefix. The oldest entry is the file with the earliest last-write time, which the
 * write path sets from the blob's modification time. Returned blobs are attached to this storage
 * so that Remove can check they came from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.BlobStorage.FileSystem.Extension.System.IO;
using Selviria.IoM.AppFramework.BlobStorage.FileSystem.IO;
using Selviria.IoM.AppFramework.BlobStorage.Extension;

namespace Selviria.IoM.AppFramework.BlobStorage.FileSystem
{
    public sealed class MultiFileBlobStorage : IBlobStorage
    {
        private readonly IDirectoryInfo baseDirectory;

        /// <summary>
        /// Shared by all hash computations of this instance; SHA-1's 160-bit HashSize gives 20-byte
        /// hashes.
        /// </summary>
        private readonly HashAlgorithm hashProvider = SHA1.Create();

        public MultiFileBlobStorage(IDirectoryInfo baseDirectory)
        {
            this.baseDirectory = baseDirectory;
            // Created here so later writes and enumeration find the directory.
            if (!baseDirectory.Exists)
            {
                baseDirectory.Create();
            }
        }

        private int HashSizeInBytes => hashProvider.HashSize / 8;

        public async Task<IPersistedBlob> Persist(IBlob blob)
        {
            // The same contents and name map to the same file, so persisting them again overwrites
            // that file rather than adding an entry.
            var file = baseDirectory.FileNamed(FileNameForEntry(blob));

            await FileAccess.WriteFileForBlob(file, blob).ConfigureAwait(false);

            var info = new FileBlobInfo(file, blob.Meta.Name);
            return new PersistedBlob(this, info, blob.Contents);
        }

        public Task<IBlob> Remove(IPersistedBlob blob)
        {
            var blobFromStorage = blob as PersistedBlob;
            // The blob must be a PersistedBlob, carry file metadata, and still be attached to this
            // very storage instance.
            if (blobFromStorage == null || !(blobFromStorage.Meta is FileBlobInfo info) || blobFromStorage.Storage != this)
            {
                throw new InvalidOperationException($"{blob} is not associated with this storage");
            }

            FileAccess.DeleteFileForBlob(info.File, blobFromStorage);
            return Task.FromResult(blob as IBlob);
        }

        public Task<IEnumerable<IBlobInfo>> Purge()
        {
            var removedFiles = new List<IBlobInfo>();
            foreach (var file in EnumerateFiles())
            {
                file.Delete();
                // Files are removed oldest first, in the order EnumerateFiles returns them.
                removedFiles.Add(InfoForFile(file));
            }
            return Task.FromResult(removedFiles.AsEnumerable());
        }

        public Task<IBlobInfo> GetOldestEntryInfo() => WithOldestFile<IBlobInfo>(file =>
        {
            return Task.FromResult((IBlobInfo)InfoForFile(file));
        });

        public Task<IPersistedBlob> GetOldestEntry() => WithOldestFile<IPersistedBlob>(GetEntry);

        public async IAsyncEnumerable<IBlobInfo> GetAllEntryInfos()
        {
            foreach (var file in EnumerateFiles())
            {
                yield return InfoForFile(file);
            }
        }

        public Task<IPersistedBlob> Fetch(IBlobInfo info)
        {
            if (info is FileBlobInfo fileInfo)
            {
                return GetEntry(fileInfo.File);
            }
            // Only a FileBlobInfo carries a file to read; any other IBlobInfo is treated as not
            // found.
            throw new EntryNotFoundException($"{info} is not associated with this storage");
        }

        private async Task<IPersistedBlob> GetEntry(IFileInfo file)
        {
            if (!file.Exists)
            {
                throw new EntryNotFoundException("Found no blob entry for non-existing file " + file.FullName);
            }

            var content = await FileAccess.ReadBlobFromFile(file).ConfigureAwait(false);

            var info = new FileBlobInfo(file, EntryNameFromFileName(file.Name));

            return new PersistedBlob(this, info, content);
        }

        private Task<T> WithOldestFile<T>(Func<IFileInfo, Task<T>> projection)
        {
            // EnumerateFiles sorts ascending by last-write time, so the first file is the oldest;
            // an empty directory yields default, which is null for these reference result types.
            var file = EnumerateFiles().FirstOrDefault();
            return file == null ? Task.FromResult<T>(default) : projection(file);
        }

        private IEnumerable<IFileInfo> EnumerateFiles() =>
            baseDirectory.EnumerateFiles().OrderBy(f => f.LastWriteTimeUtc);

        private FileBlobInfo InfoForFile(IFileInfo file) => new FileBlobInfo(file, EntryNameFromFileName(file.Name));

        private string FileNameForEntry(IBlob entry)
        {
            var hash = HashContent(entry);
            string name = entry.Meta.Name;
            return $"{hash}-{name}";
        }

        private string EntryNameFromFileName(string fileName)
        {
            // The prefix takes two characters per hash byte plus the dash: 20 bytes give 40 + 1 =
            // 41 characters, so a file named with 41 prefix characters followed by report.bin
            // yields report.bin.
            var hashLength = HashSizeInBytes * 2 + 1;
            // A name no longer than the prefix is returned unchanged rather than cut to an empty
            // string.
            if (hashLength >= fileName.Length)
            {
                return fileName;
            }
            return fileName.Substring(hashLength);
        }

        private string HashContent(IBlob entry)
        {
            // The span is exactly the hash size; if TryComputeHash returns false, an exception is
            // thrown instead of building a name from a partial hash.
            var hash = new byte[HashSizeInBytes].AsSpan();
            if (!hashProvider.TryComputeHash(entry.Contents.Span, hash, out int _))
            {
                throw new CryptographicUnexpectedOperationException("Failed to compute a content hash for the entry " +
                                                                    $"{entry.Meta.Name}. {hashProvider.GetType().Name}.TryComputeHash returned false");
            }
            return hash.ToHexString();
        }
    }
}
