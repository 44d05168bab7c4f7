/*
 * Keeps at most one blob in a single fixed file: persisting overwrites it, and an entry exists
 * exactly when the file does. Entry info always takes the file's own name, so the persisted blob's
 * name is not carried over. Reads report absence as null, while Fetch turns that into an
 * EntryNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.BlobStorage.FileSystem.IO;

namespace Selviria.IoM.AppFramework.BlobStorage.FileSystem
{
    public sealed class SingleFileBlobStorage : IBlobStorage
    {
        private readonly IFileInfo file;

        public SingleFileBlobStorage(IFileInfo file)
        {
            this.file = file;
        }

        public async Task <IPersistedBlob> Persist(IBlob blob)
        {
            await FileAccess.WriteFileForBlob(file, blob).ConfigureAwait(false);

            var info = new FileBlobInfo(file);
            return new PersistedBlob(this, info, blob.Contents);
        }

        public Task<IBlob> Remove(IPersistedBlob blob)
        {
            // Unlike MultiFileBlobStorage, the metadata is not checked; the fixed file is deleted
            // for any blob attached to this storage.
            if (!(blob is PersistedBlob blobFromStorage) || blobFromStorage.Storage != this)
            {
                throw new InvalidOperationException($"{blob} is not associated with this storage");
            }

            FileAccess.DeleteFileForBlob(file, blobFromStorage);
            return Task.FromResult(blob as IBlob);
        }

        public Task<IEnumerable<IBlobInfo>> Purge()
        {
            file.Delete();
            // An info is reported even when no file existed before the purge, and it is built
            // after the delete.
            return Task.FromResult(new List<IBlobInfo>{new FileBlobInfo(file)}.AsEnumerable());
        }

        public Task<IBlobInfo> GetOldestEntryInfo()
        {
            IBlobInfo info = null;
            if (file.Exists)
            {
                info = new FileBlobInfo(file);
            }

            return Task.FromResult(info);
        }

        public async Task<IPersistedBlob> GetOldestEntry()
        {
            if (!file.Exists)
            {
                return null;
            }
                
            // Any read failure, including a file that ends before its reported length, is reported
            // as no entry.
            try
            {
                var content = await FileAccess.ReadBlobFromFile(file).ConfigureAwait(false);
                var info = new FileBlobInfo(file);
                
                return new PersistedBlob(this, info, content);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async IAsyncEnumerable<IBlobInfo> GetAllEntryInfos()
        {
            if (file.Exists)
            {
                yield return new FileBlobInfo(file);
            }
        }

        public async Task<IPersistedBlob> Fetch(IBlobInfo info)
        {
            // The info argument is ignored; the single stored entry is returned whatever was asked
            // for.
            var blob = await GetOldestEntry().ConfigureAwait(false);
            if (blob == null)
            {
                throw new EntryNotFoundException("Found no blob entry in this storage");
            }
            return blob;
        }
    }
}
