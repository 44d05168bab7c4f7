using System;
using System.Threading.Tasks;

namespace Selviria.IoM.AppFramework.Core.ServiceDiscovery
{
    /// <summary>
    ///     A service resolver for a specific <see cref="ServiceIdentifier" />.
    /// </summary>
    public interface IServiceDiscoveryServiceResolver
    {
        /// <summary>
        ///     The identifier of the service.
        /// </summary>
        ServiceIdentifier Identifier { get; }

        /// <summary>
        ///     Retrieves an URL for this <see cref="Identifier" />.
        /// </summary>
        /// <returns>Returns the URL for the service, or Null if no URL has defined.</returns>
        Task<Uri?> GetServiceUrl();
    }
}
