/*
 * Provides an authentication configuration that carries only a fixed token. Every endpoint, URL
 * and client member throws NotSupportedException when read, and only DebugToken returns a value.
 * Code that reads any other member fails at that read. For example, the OAuth2Service constructor
 * reads AccessTokenEndpoint, so building it with this configuration throws there.
 */
using System;
using Selviria.IoM.AppFramework.Authentication.Models;

namespace Selviria.IoM.AppFramework.Authentication.Configuration
{
    public sealed class AccessTokenAuthenticationConfiguration : IAuthenticationConfiguration {
        
        /// <summary>
        /// The token is stored as given and returned unchanged by DebugToken; no check is made on
        /// it.
        /// </summary>
        public AccessTokenAuthenticationConfiguration(Token token) {
            DebugToken = token;
        }

        /// <summary>
        /// Each member from here through Redirect throws instead of returning a default, so a
        /// caller learns at the first read that this configuration has no endpoints or client data.
        /// </summary>
        public Uri AuthorizationEndpoint => throw new NotSupportedException("Not supported with this class: Use AuthenticationConfiguration instead.");
        public Uri AccessTokenEndpoint => throw new NotSupportedException("Not supported with this class: Use AuthenticationConfiguration instead.");
        
        public Uri ProfileEndpoint => throw new NotSupportedException("Not supported with this class: Use AuthenticationConfiguration instead.");

        public Uri AccountRegistrationUrl => throw new NotSupportedException("Not supported with this class: Use AuthenticationConfiguration instead.");

        public Uri PasswordRecoveryUrl => throw new NotSupportedException("Not supported with this class: Use AuthenticationConfiguration instead.");

        public Uri ChangeUserDataUrl => throw new NotSupportedException("Not supported with this class: Use AuthenticationConfiguration instead.");

        public string ClientId => throw new NotSupportedException("Not supported with this class: Use AuthenticationConfiguration instead.");

        public string ClientSecret => throw new NotSupportedException("Not supported with this class: Use AuthenticationConfiguration instead.");

        public string Redirect => throw new NotSupportedException("Not supported with this class: Use AuthenticationConfiguration instead.");

        public Token DebugToken { get; }
    }
}
