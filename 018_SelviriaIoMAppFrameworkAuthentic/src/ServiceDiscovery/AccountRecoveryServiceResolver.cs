/*
 * Answers service discovery for the account recovery identifier with the password recovery URL
 * from the authentication configuration.
 */
using System;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core.ServiceDiscovery;
using Selviria.IoM.AppFramework.Authentication.Configuration;
using Selviria.IoM.AppFramework.Core.Configuration;

#nullable enable

namespace Selviria.IoM.AppFramework.Authentication.ServiceDiscovery
{
    public class AccountRecoveryServiceResolver : IServiceDiscoveryServiceResolver
    {
        private readonly IAuthenticationConfiguration configuration;

        public AccountRecoveryServiceResolver(IConfigurationCollection configurations)
        {
            configuration = configurations.GetSection<IAuthenticationConfigurationSection>().Configuration;
        }

        public ServiceIdentifier Identifier => ServiceIdentifierConstants.AccountRecoveryServiceIdentifier;

        /// <summary>
        /// Completes synchronously with the configured value, read on each call; a null URL is
        /// passed on as null.
        /// </summary>
        public Task<Uri?> GetServiceUrl()
        {
            return Task.FromResult(configuration.PasswordRecoveryUrl);
        }
    }
}
