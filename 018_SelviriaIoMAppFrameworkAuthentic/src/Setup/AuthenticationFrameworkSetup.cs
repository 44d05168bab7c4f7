/*
 * Registers authentication support on a framework setup. It adds the given configuration as a
 * section and picks the authentication service implementation. It registers that service's
 * dependencies and the Xamarin.Essentials web authenticator and secure storage as singletons, and
 * adds three service discovery resolvers. The method returns the same setup so calls can be
 * chained.
 */
using Selviria.IoM.AppFramework.Authentication.Configuration;
using Selviria.IoM.AppFramework.Authentication.OAuth2;
using Selviria.IoM.AppFramework.Authentication.Profile;
using Selviria.IoM.AppFramework.Authentication.ServiceDiscovery;
using Selviria.IoM.AppFramework.Authentication.Storage;
using Selviria.IoM.AppFramework.Core.ServiceDiscovery;
using Selviria.IoM.AppFramework.Core.Setup;
using Xamarin.Essentials.Implementation;
using Xamarin.Essentials.Interfaces;

namespace Selviria.IoM.AppFramework.Authentication.Setup
{
    public class AuthenticationFrameworkSetup : FrameworkSetup
    {
        public AuthenticationFrameworkSetup(FrameworkSetup setup) : base(setup)
        {
        }

        public AuthenticationFrameworkSetup SetupAuthenticationSupport(
            IAuthenticationConfiguration authenticationConfiguration)
        {
            IAuthenticationConfigurationSection authenticationConfigurationSection = new AuthenticationConfigurationSection(authenticationConfiguration);
            // DebugTokenAuthenticationService, ProfileEndpoint and the resolvers read this section
            // through GetSection in their constructors.
            Configuration.AddSection(authenticationConfigurationSection);

            // We register either the token based Authentication service or the debug one, which
            // only provides a static token
            if (authenticationConfiguration.DebugToken == null)
            {
                RegisterSingleton<IAuthenticationService, AuthenticationService>();
            }
            else
            {
                // With a non-null DebugToken the debug service is chosen. It takes only the
                // configuration collection, so the storage, OAuth2 and profile registrations below
                // are not used by it.
                RegisterSingleton<IAuthenticationService, DebugTokenAuthenticationService>();
            }

            RegisterSingleton<IAuthenticationStorages, AuthenticationStorages>();
            RegisterSingleton<IOAuth2Service, OAuth2Service>();
            RegisterSingleton<IProfileEndpoint, ProfileEndpoint>();
            RegisterSingleton<IWebAuthenticator, WebAuthenticatorImplementation>();
            RegisterSingleton<ISecureStorage, SecureStorageImplementation>();

            // These are registered as multiple types, so all three exist side by side under the
            // one interface, each answering a different service identifier.
            RegisterMultipleType<IServiceDiscoveryServiceResolver, AccountRegistrationServiceResolver>();
            RegisterMultipleType<IServiceDiscoveryServiceResolver, AccountRecoveryServiceResolver>();
            RegisterMultipleType<IServiceDiscoveryServiceResolver, ChangeUserDataServiceResolver>();

            return this;
        }
    }
}
