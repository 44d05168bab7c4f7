/*
 * Local source for when caching is off: it stores nothing and always reports an empty result that
 * needs immediate revalidation.
 */
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Licensing.Configuration;
using Selviria.IoM.AppFramework.Licensing.Models;

namespace Selviria.IoM.AppFramework.Licensing.Sources
{
    internal sealed class NoCachingLicenseSource : ICachingLicenseSource
    {
        /// <summary>
        /// Because the returned RevalidateAfter never lies after the reference, LicensingService
        /// always asks the remote source.
        /// </summary>
        public Task<LicenseQueryResult> RequestLicenses(ILicenseQuery query, CancellationToken cancellationToken = default) => Task.FromResult(LicenseQueryResult.EmptyRevalidateImmediately(query));

        public Task CacheResult(LicenseQueryResult result) => Task.CompletedTask;

        public Task Invalidate() => Task.CompletedTask;
    }
}
