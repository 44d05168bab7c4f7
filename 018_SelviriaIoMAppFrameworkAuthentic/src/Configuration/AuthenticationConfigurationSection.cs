/*
 * Wraps an authentication configuration as a configuration section. OAuth2Service fetches it from
 * a configuration collection through IAuthenticationConfigurationSection to get its settings.
 */
using Selviria.IoM.AppFramework.Core.Configuration;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Selviria.IoM.AppFramework.Authentication.Configuration
{
    internal sealed class AuthenticationConfigurationSection : ObservableObject, IAuthenticationConfigurationSection
    {
        public AuthenticationConfigurationSection(IAuthenticationConfiguration configuration) {
            Configuration = configuration;
        }

        public IAuthenticationConfiguration Configuration { get; }
    }
}
