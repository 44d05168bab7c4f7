using System;
using System.Threading.Tasks;

namespace Selviria.IoM.AppFramework.Core.ServiceDiscovery
{
    /// <summary>
    ///     Allows you to request the URL for specific service that was discovered via QR-Scan.
    /// </summary>
    public interface IServiceDiscoveryService
    {
        /// <summary>
        ///     Retrieves an URL for the specified <see cref="ServiceIdentifier" />.
        /// </summary>
        /// <param name="identifier">An identifier string of the service, you want to fetch.</param>
        /// <returns>Returns the URL for the service, or Null if no default URL was defined, or the user did not scan one.</returns>
        Task<Uri?> GetBrowserUrlForService(ServiceIdentifier identifier);
    }
}
