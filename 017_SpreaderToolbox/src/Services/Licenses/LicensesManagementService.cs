/*
 * Resolves the browser address of the licenses management service by asking the injected service
 * discovery for the URL registered under that service's identifier.
 */
using System;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core.ServiceDiscovery;

namespace SpreaderToolbox.Services.Licenses
{
	public class LicensesManagementService : ILicensesManagementService
	{
		private readonly IServiceDiscoveryService serviceDiscovery;
		public LicensesManagementService(IServiceDiscoveryService serviceDiscovery)
		{
			this.serviceDiscovery = serviceDiscovery;
		}
		public async Task<Uri> GetLicenseManagementUrl()
		{
			// ConfigureAwait(false) lets the continuation run off the caller's context, and the
			// Uri is passed through as returned.
			return await serviceDiscovery.GetBrowserUrlForService(ServiceIdentifierConstants.LicensesManagementServiceIdentifier).ConfigureAwait(false);
		}
	}
}
