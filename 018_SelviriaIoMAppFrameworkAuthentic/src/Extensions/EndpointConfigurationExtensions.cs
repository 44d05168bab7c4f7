/*
 * Pairs an endpoint configuration with client settings to form a complete authentication
 * configuration that has no debug token.
 */
using Selviria.IoM.AppFramework.Authentication.Configuration;

namespace Selviria.IoM.AppFramework.Authentication.Extensions
{
    public static class EndpointConfigurationExtensions {
        public static IAuthenticationConfiguration ForClient(this IEndpointConfiguration endpoints, IClientConfiguration client) {
            return new AuthenticationConfiguration(endpoints, client, new AccessTokenConfiguration());
        }
    }
}
