/*
 * Service discovery resolver that reports the licenses management service identifier and returns
 * the URL configured in the licensing endpoint configuration.
 */
using System;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core.ServiceDiscovery;
using Selviria.IoM.AppFramework.Licensing.Configuration;

namespace Selviria.IoM.AppFramework.Licensing.ServiceDiscovery
{
    public class LicensesManagementServiceResolver : IServiceDiscoveryServiceResolver
    {
        private readonly ILicensingEndpointConfiguration configuration;

        public LicensesManagementServiceResolver(
            ILicensingEndpointConfiguration configuration
        ) {
            this.configuration = configuration;
        }

        public ServiceIdentifier Identifier => ServiceIdentifierConstants.LicensesManagementServiceIdentifier;

        /// <summary>
        /// No lookup happens; the configured URL is wrapped in an already completed task.
        /// </summary>
        public Task<Uri> GetServiceUrl() => Task.FromResult(this.configuration.LicensesManagementUrl);
    }
}
