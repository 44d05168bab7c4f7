/*
 * Combines endpoint settings, client settings and an optional access-token setting into one
 * authentication configuration, and forwards each property to the object that owns it. Properties
 * are read from those objects on every access rather than stored at construction, so later changes
 * in them show through.
 */
using System;
using Selviria.IoM.AppFramework.Authentication.Models;

namespace Selviria.IoM.AppFramework.Authentication.Configuration
{
    public sealed class AuthenticationConfiguration : IAuthenticationConfiguration {
        private readonly IEndpointConfiguration endpoints;
        private readonly IClientConfiguration client;

        private readonly IAccessTokenConfiguration accessTokenConfiguration;

        public AuthenticationConfiguration(IEndpointConfiguration endpoints, IClientConfiguration client,
            IAccessTokenConfiguration? accessTokenConfiguration = null) {

            this.endpoints = endpoints;
            this.client = client;
            // A missing access-token configuration is replaced by one without a debug token, so
            // DebugToken yields null instead of failing.
            this.accessTokenConfiguration = accessTokenConfiguration ?? new AccessTokenConfiguration();
        }

        public Uri AuthorizationEndpoint => endpoints.AuthorizationEndpoint;
        public Uri AccessTokenEndpoint => endpoints.AccessTokenEndpoint;
        public Uri ProfileEndpoint => endpoints.ProfileEndpoint;
        public Uri AccountRegistrationUrl => endpoints.AccountRegistrationUrl;
        public Uri PasswordRecoveryUrl => endpoints.PasswordRecoveryUrl;
        public Uri ChangeUserDataUrl => endpoints.ChangeUserDataUrl;
        
        public string ClientId => client.ClientId;
        public string ClientSecret => client.ClientSecret;
        public string Redirect => client.Redirect;
        public Token? DebugToken => accessTokenConfiguration.DebugToken;
    }
}
