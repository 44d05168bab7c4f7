/*
 * Answers service discovery for the change-user-data identifier with the matching URL from the
 * authentication configuration.
 */
using System;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core.ServiceDiscovery;
using Selviria.IoM.AppFramework.Authentication.Configuration;
using Selviria.IoM.AppFramework.Core.Configuration;

#nullable enable

namespace Selviria.IoM.AppFramework.Authentication.ServiceDiscovery
{
    public class ChangeUserDataServiceResolver : IServiceDiscoveryServiceResolver
    {
        private readonly IAuthenticationConfiguration configuration;

        public ChangeUserDataServiceResolver(IConfigurationCollection configurations)
        {
            configuration = configurations.GetSection<IAuthenticationConfigurationSection>().Configuration;
        }

        public ServiceIdentifier Identifier => ServiceIdentifierConstants.ChangeUserDataServiceIdentifier;

        /// <summary>
        /// Completes synchronously with the configured value, read on each call; a null URL is
        /// passed on as null.
        /// </summary>
        public Task<Uri?> GetServiceUrl()
        {
            return Task.FromResult(configuration.ChangeUserDataUrl);
        }
    }
}
