/*
 * Answers license questions by checking a local cache first and asking the remote gateway only
 * when the cached entry is due for revalidation. Both public queries go through GetCachedOrFetch,
 * which reads the local source and compares its RevalidateAfter with a reference time. It then
 * either returns the cached result or fetches from the remote source and writes the answer back to
 * the cache. If the remote call fails with a LicensingException, non-empty cached licenses are
 * returned instead. HasLicenseAsync then reduces the licenses to a yes/no check against the same
 * reference time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core.Timers;
using Selviria.IoM.AppFramework.Licensing.Models;
using Selviria.IoM.AppFramework.Licensing.Sources;

namespace Selviria.IoM.AppFramework.Licensing
{
    internal sealed class LicensingService : ILicensingService
    {
        private readonly ITimeSource timeSource;
        private readonly ICachingLicenseSource localSource;
        private readonly ILicenseSource remoteSource;

        /// <summary>
        /// Both sources are created once here by the factory and are kept for the service's
        /// lifetime.
        /// </summary>
        public LicensingService(
            ITimeSource timeSource,
            ILicenseSourceFactory sourceFactory
        ) : this(timeSource, sourceFactory.CreateLocalSource(), sourceFactory.CreateRemoteSource()) { }

        public LicensingService(
            ITimeSource timeSource,
            ICachingLicenseSource localSource,
            ILicenseSource remoteSource
        ) {
            this.timeSource = timeSource;
            this.localSource = localSource;
            this.remoteSource = remoteSource;
        }

        /// <summary>
        /// The current time is read once and used both to decide whether the cache is fresh and to
        /// test license validity, so the two checks agree.
        /// </summary>
        public async Task<bool> HasLicenseAsync(LicenseType type, ILicensable licensable, CancellationToken cancellationToken = default) {
            var reference = timeSource.UtcNow;
            var query = new LicenseByTypeQuery(type, licensable);
            var result = await GetCachedOrFetch(query, reference, cancellationToken)
                .ConfigureAwait(false);
            var licenses = result.Licenses;

            // Returns true if at least one license is valid at the reference time; an empty list
            // gives false.
            return HasValidLicense(licenses, reference);
        }

        public async Task<IReadOnlyCollection<LicenseInfo>> FetchLicensesForAsync(MachineInfo machine, CancellationToken cancellationToken = default) {
            var query = new AllLicensesForMachineQuery(machine);
            // Passing default for the nullable reference means null, so GetCachedOrFetch
            // substitutes the current time.
            var result = await GetCachedOrFetch(query, default, cancellationToken)
                .ConfigureAwait(false);
            return result.Licenses;
        }

        public Task InvalidateCaches() => localSource.Invalidate();

        /// <summary>
        /// The reference is the moment the cached entry is judged against; any exception other than
        /// LicensingException from either source reaches the caller.
        /// </summary>
        private async Task<LicenseQueryResult> GetCachedOrFetch(
            ILicenseQuery query,
            DateTimeOffset? reference = null,
            CancellationToken cancellationToken = default
        ) {
            reference ??= timeSource.UtcNow;

            var result = await localSource.RequestLicenses(query, cancellationToken)
                .ConfigureAwait(false);
            var cachedRevalidateAfter = result.RevalidateAfter;
            // Example: RevalidateAfter 10:05 and reference 10:00 returns the cached result; at
            // exactly 10:05 or later it revalidates.
            if (cachedRevalidateAfter > reference) {
                // no revalidation needed
                return result;
            }

            // revalidate
            try {
                // On a LicensingException the filter keeps the cached result only if it has
                // licenses; with an empty cache the exception propagates. Because result is
                // reassigned before caching, a LicensingException from CacheResult is judged
                // against the remote licenses and that uncached result is returned.
                result = await remoteSource.RequestLicenses(query, cancellationToken)
                    .ConfigureAwait(false);
                await localSource.CacheResult(result)
                    .ConfigureAwait(false);
            } catch (LicensingException) when (result.Licenses.Any()) {
                // use the cached version none the less.
                // ignore that the caches' content may be outdated
            }

            return result;
        }


        /// <summary>
        /// ValidAt decides validity per license; Any stops at the first match.
        /// </summary>
        private static bool HasValidLicense(IEnumerable<LicenseInfo> licenses, DateTimeOffset reference)
            => licenses.Any(license => license.ValidAt(reference));
    }
}
