/*
 * Supplies the DebugToken from the authentication configuration as the access token and supports
 * nothing else: the login, logout, session and user members throw NotSupportedException, and
 * invalidation does nothing.
 */
using System;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core.Configuration;
using Selviria.IoM.AppFramework.Authentication.Configuration;
using Selviria.IoM.AppFramework.Authentication.Models;

#nullable enable

namespace Selviria.IoM.AppFramework.Authentication
{
    /// <summary>
    /// Authentication service which provides a static accesstoken for debug purposes only.
    /// DO NOT USE THIS IN PRODUCTION
    /// </summary>
    internal sealed class DebugTokenAuthenticationService : IAuthenticationService
    {
        private readonly IAccessTokenConfiguration accessTokenConfiguration;

        /// <summary>
        /// Keeps the configuration object from the authentication section; DebugToken itself is
        /// read on each GetAccessTokenAsync call.
        /// </summary>
        public DebugTokenAuthenticationService(IConfigurationCollection configurationCollection)
        {
            var authenticationConfigurationSection = configurationCollection.GetSection<IAuthenticationConfigurationSection>();
            accessTokenConfiguration = authenticationConfigurationSection.Configuration;
        }

        public Task<Session?> LoginAsync()
        {
            throw new NotSupportedException();
        }

        public Task<Session> LoginAsync(string username, string password)
        {
            throw new NotSupportedException();
        }

        public void Logout()
        {
            throw new NotSupportedException();
        }

        public Task<Session?> GetCurrentSessionAsync()
        {
            throw new NotSupportedException();
        }

        public Task<Token?> GetAccessTokenAsync()
        {
            // Returns the configured token as is, with no validity check, so an expired debug
            // token reaches callers unchanged. The cast produces the nullable Token? result type.
            return Task.FromResult((Token?) accessTokenConfiguration.DebugToken);
        }

        public Task<User?> GetUserAsync()
        {
            throw new NotSupportedException();
        }

        public Task InvalidateAccessTokenAsync(Token accessToken)
        {
            // We silently ignore this invalidation call, since we just support debug token usage
            return Task.CompletedTask;
        }
    }
}
