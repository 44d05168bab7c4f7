/*
 * Decorates another blob storage: it logs persist, remove and purge calls with entry counts and
 * passes every call through to the wrapped storage. Blobs it hands out are re-attached to the
 * decorator, so a blob's own Remove goes back through the logging path. Before it passes a removal
 * on, it re-attaches the blob to the inner storage, whose Remove checks that the blob belongs to
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace Selviria.IoM.AppFramework.BlobStorage.FileSystem
{
    public sealed class LoggingBlobStorage : IBlobStorage
    {
        private readonly IBlobStorage storage;

        private readonly ILogger logger;

        public LoggingBlobStorage(string tag, IBlobStorage storage, ILoggerFactory loggerFactory)
        {
            this.storage = storage;
            logger = loggerFactory.CreateLogger(tag);
        }

        public async Task <IPersistedBlob> Persist(IBlob blob)
        {
            logger.LogInformation($"Persisting {blob.Meta.Name} ({blob.Contents.Length} bytes)");

            var persistedBlob = await storage.Persist(blob).ConfigureAwait(false);
            // Re-attaching here makes PersistedBlob.Remove on the result call this decorator
            // rather than the inner storage.
            TakeOwnership(in persistedBlob);

            // Counting enumerates every entry of the inner storage after each persist.
            var numberOfEntries = await GetAllEntryInfos().CountAsync().ConfigureAwait(false);
            logger.LogInformation($"Has now {numberOfEntries} entries");

            return persistedBlob;
        }

        public async Task<IBlob> Remove(IPersistedBlob blob)
        {
            logger.LogInformation($"Removing {blob.Meta.Name} ({blob.Contents.Length} bytes)");

            // Must come before the inner Remove, since the file-based storages reject a blob whose
            // Storage is not themselves.
            ReturnOwnership(in blob);
            var removedBlob = await storage.Remove(blob).ConfigureAwait(false);

            var numberOfEntries = await GetAllEntryInfos().CountAsync().ConfigureAwait(false);
            logger.LogInformation($"Has now {numberOfEntries} entries");

            return removedBlob;
        }

        public async Task<IEnumerable<IBlobInfo>> Purge()
        {
            logger.LogInformation("Purging BlobStorage");

            // ToList materializes the result, so the logged count and the returned sequence come
            // from one enumeration.
            var removedEntries = (await storage.Purge().ConfigureAwait(false)).ToList();

            logger.LogInformation($"{removedEntries.Count()} blobs removed");

            return removedEntries;
        }

        public Task<IBlobInfo> GetOldestEntryInfo() => storage.GetOldestEntryInfo();

        public async Task<IPersistedBlob> GetOldestEntry()
        {
            var entry = await storage.GetOldestEntry().ConfigureAwait(false);
            TakeOwnership(in entry);
            return entry;
        }

        public IAsyncEnumerable<IBlobInfo> GetAllEntryInfos() => storage.GetAllEntryInfos();

        public async Task<IPersistedBlob> Fetch(IBlobInfo info)
        {
            var entry = await storage.Fetch(info).ConfigureAwait(false);
            TakeOwnership(in entry);
            return entry;
        }

        /// <summary>
        /// Only PersistedBlob instances are re-attached; other implementations and null pass
        /// through untouched.
        /// </summary>
        private void TakeOwnership(in IPersistedBlob blob) => (blob as PersistedBlob)?.AttachTo(this);

        private void ReturnOwnership(in IPersistedBlob blob) => (blob as PersistedBlob)?.AttachTo(storage);
    }
}
