/*
 * Holds the six URIs used for authentication: the authorization, token and profile endpoints, plus
 * pages for account registration, password recovery and changing user data. Instances come either
 * from the constructor with explicit URIs or from WithHost, which derives them from a single
 * environment postfix. Staging and Production are ready-made instances built once when the type is
 * first used.
 */
using System;

namespace Selviria.IoM.AppFramework.Authentication.Configuration
{
    public sealed class AuthenticationEndpointConfiguration : IEndpointConfiguration {

        /// <summary>
        /// The postfix is inserted right after the first host label of the authorization, token,
        /// profile and password-recovery URIs, so an empty string gives the production hosts. The
        /// registration and change-user-data URIs are the same for every postfix.
        /// </summary>
        public static AuthenticationEndpointConfiguration WithHost(string envPostfix) {
            return new AuthenticationEndpointConfiguration(
                new Uri($"https://login{envPostfix}.vendor.example/cas/oauth2.0/authorize"),
                new Uri($"https://login{envPostfix}.vendor.example/cas/oauth2.0/accessToken"),
                new Uri($"https://login{envPostfix}.vendor.example/cas/oauth2.0/profile"),
                new Uri("https://vendor-net.example/myaccount/registration"),
                new Uri($"https://portal{envPostfix}.vendor.example/base/account-recovery/request.jsf"),
                new Uri("https://vendor-net.example/myaccount/startseite/user")
            );
        }

        public AuthenticationEndpointConfiguration(Uri authorizationEndpoint, Uri accessTokenEndpoint, Uri profileEndpoint, Uri accountRegistrationUrl, Uri passwordRecoveryUrl, Uri changeUserDataUrl) {
            AuthorizationEndpoint = authorizationEndpoint;
            AccessTokenEndpoint = accessTokenEndpoint;
            ProfileEndpoint = profileEndpoint;
            AccountRegistrationUrl = accountRegistrationUrl;
            PasswordRecoveryUrl = passwordRecoveryUrl;
            ChangeUserDataUrl = changeUserDataUrl;
        }

        public Uri AuthorizationEndpoint { get; }
        public Uri AccessTokenEndpoint { get; }
        public Uri ProfileEndpoint { get; }
        public Uri AccountRegistrationUrl { get; }
        public Uri PasswordRecoveryUrl { get; }
        public Uri ChangeUserDataUrl { get; }

        public static AuthenticationEndpointConfiguration Staging { get; } = WithHost("-stage");
        public static AuthenticationEndpointConfiguration Production { get; } = WithHost("");
    }
}
