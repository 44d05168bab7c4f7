using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Selviria.IoM.AppFramework.Core.ServiceDiscovery
{
    /// <summary>
    /// Asks the registered resolvers of the identifier in turn; the first URL found wins.
    /// </summary>
    internal sealed class ServiceDiscoveryService : IServiceDiscoveryService
    {
        private readonly IReadOnlyList<IServiceDiscoveryServiceResolver> resolvers;

        /// <summary>
        /// Copied once, so the set and order of resolvers are fixed at construction.
        /// </summary>
        public ServiceDiscoveryService(IEnumerable<IServiceDiscoveryServiceResolver> resolvers) => this.resolvers = resolvers.ToList();

        public async Task<Uri?> GetBrowserUrlForService(ServiceIdentifier identifier)
        {
            foreach (var resolver in resolvers.Where(r => r.Identifier == identifier))
            {
                // Resolvers are asked one at a time. Later ones are not asked once a URL is found,
                // and an exception from any of them ends the search.
                var url = await resolver.GetServiceUrl().ConfigureAwait(false);
                if (url != null)
                {
                    return url;
                }
            }

            // Reached when no resolver matches or none returned a URL.
            return null;
        }
    }
}
