/*
 * Stores license query results as JSON blobs, one per query, and reads them back. Each query maps
 * to a blob name through CacheKey. RequestLicenses returns the stored licenses with the stored
 * expiry as RevalidateAfter, or an empty result that asks for immediate revalidation when nothing
 * usable is stored. CacheResult replaces any existing entry for the query and stamps it with the
 * current time plus EntryLifetime. Invalidate purges the whole storage.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.BlobStorage;
using Selviria.IoM.AppFramework.Core.Json;
using Selviria.IoM.AppFramework.Core.Timers;
using Selviria.IoM.AppFramework.Licensing.Configuration;
using Selviria.IoM.AppFramework.Licensing.Extensions;
using Selviria.IoM.AppFramework.Licensing.Models;
using Newtonsoft.Json;

namespace Selviria.IoM.AppFramework.Licensing.Sources
{
    internal sealed class CachingLicenseSource : ICachingLicenseSource
    {
        private readonly IBlobStorage blobStorage;
        private readonly IJsonFactory jsonFactory;
        private readonly ITimeSource timeSource;

        public CachingLicenseSource(
            IBlobStorage blobStorage,
            IJsonFactory jsonFactory,
            ITimeSource timeSource,
            TimeSpan entryLifetime
        ) {
            this.blobStorage = blobStorage;
            this.jsonFactory = jsonFactory;
            this.timeSource = timeSource;
            this.EntryLifetime = entryLifetime;
        }

        /// <summary>
        /// Settable after construction; a change affects only entries written afterwards.
        /// </summary>
        public TimeSpan EntryLifetime {
            get; set;
        }


        public async Task<LicenseQueryResult> RequestLicenses(
            ILicenseQuery query,
            CancellationToken cancellationToken = default
        ) {
            var blob = await this.LoadBlob(query, cancellationToken)
                .ConfigureAwait(false);
            // A missing entry yields an empty result that must be revalidated immediately, which
            // makes the caller go to the remote source.
            if (blob == null)
                return LicenseQueryResult.EmptyRevalidateImmediately(query);

            var serializer = jsonFactory.CreateDeserializer(LicenseCache.JSON_NAME);
            var result = serializer.Deserialize<CachedLicenseQueryResult>(blob.Contents);
            // An entry that deserializes to null is deleted so the next write starts clean, and
            // the caller is told to revalidate.
            if (result == null) {
                // invalid cache - should not happen
                await blob.Remove().ConfigureAwait(false);

                return LicenseQueryResult.EmptyRevalidateImmediately(query);
            }

            return new LicenseQueryResult(query, result.Licenses, result.RevalidateAfter);
        }

        public async Task CacheResult(LicenseQueryResult result) {
            var query = result.Query;

            // distinct cache mechanism
            var oldBlob = await this.LoadBlob(query).ConfigureAwait(false);
            if (oldBlob != null)
                await oldBlob.Remove().ConfigureAwait(false);

            var now = this.timeSource.UtcNow;
            // The result's own RevalidateAfter is not stored; expiry comes only from
            // EntryLifetime. Example: now 10:00 with a lifetime of 1 hour stores 11:00.
            var expires = now + EntryLifetime;

            var cacheFeedUnderlying = new CachedLicenseQueryResult(result.Licenses, expires);

            var serializer = this.jsonFactory.CreateSerializer(LicenseCache.JSON_NAME);
            var cacheFeed = serializer.SerializeToBytes(cacheFeedUnderlying);

            var cacheEntry = new Blob(CacheKey(query), now, cacheFeed);

            await this.blobStorage.Persist(cacheEntry).ConfigureAwait(false);
        }

        public Task Invalidate() => blobStorage.Purge();

        /// <summary>
        /// Example: a by-type query with specifiers {b: 2, a: 1} becomes "bytype_" plus the type,
        /// then "_a-1_b-2". Any other query type throws a LicensingException.
        /// </summary>
        internal static string CacheKey(ILicenseQuery query) {
            switch (query) {
                case LicenseByTypeQuery byType:
                    return $"bytype_{byType.Type}_{SpecifiersKey(byType.Subject)}";
                case AllLicensesForMachineQuery allForMachine:
                    return $"allformachine_{SpecifiersKey(allForMachine.Subject)}";
                default:
                    throw new LicensingException($"Unknown query type {query.GetType().FullName}");
            }
        }

        /// <summary>
        /// Sorting by key makes the same specifiers produce the same key whatever their dictionary
        /// order.
        /// </summary>
        private static string SpecifiersKey(ILicensable licensable)
            => licensable.Specifiers.OrderBy(pair => pair.Key)
                .Select(pair => $"{pair.Key}-{pair.Value}")
                .Join("_");

        /// <summary>
        /// Scans all entry infos for the first exact name match; returns null when none matches,
        /// otherwise fetches the blob.
        /// </summary>
        private async Task<IPersistedBlob> LoadBlob(ILicenseQuery query, CancellationToken cancellationToken = default) {
            var key = CacheKey(query);
            var blobInfo = await blobStorage.GetAllEntryInfos()
                .FirstOrDefaultAsync(info => info.Name == key, cancellationToken)
                .ConfigureAwait(false);
            if (blobInfo == null)
                return null;
            return await blobStorage.Fetch(blobInfo).ConfigureAwait(false);
        }
    }
}
