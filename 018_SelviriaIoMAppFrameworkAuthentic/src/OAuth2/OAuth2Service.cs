/*
 * Runs three OAuth2 flows: a browser-based authorization-code login, a password grant and a
 * refresh-token grant. Each flow ends in a TokenPair. The code flow builds a login URI and has the
 * platform web authenticator show it on the main thread. It then takes the returned code and posts
 * it through a TokenExchange that is bound once, in the constructor, to the token endpoint. All
 * three flows parse the response the same way: a missing access token or expiry is an error, while
 * a missing refresh token is allowed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Authentication.Configuration;
using Selviria.IoM.AppFramework.Authentication.Exceptions;
using Selviria.IoM.AppFramework.Authentication.Extensions.System;
using Selviria.IoM.AppFramework.Authentication.Models;
using Selviria.IoM.AppFramework.Authentication.OAuth2.Models;
using Selviria.IoM.AppFramework.Authentication.OAuth2.Pkce;
using Selviria.IoM.AppFramework.Core.Configuration;
using Selviria.IoM.AppFramework.Core.Http;
using Selviria.IoM.AppFramework.Core.Json;
using Selviria.IoM.AppFramework.Core.Threading;
using Microsoft.Extensions.Logging;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;

namespace Selviria.IoM.AppFramework.Authentication.OAuth2 {
    internal class OAuth2Service : IOAuth2Service {
        private readonly IAuthenticationConfiguration configuration;
        private readonly IWebAuthenticator webAuthenticator;
        private readonly IJsonFactory jsonFactory;
        private readonly IMainAndPoolSchedulerPair schedulerPair;
        /// <summary>
        /// A fresh verifier and challenge are made for every login, but they are sent only when
        /// UsePkce is set.
        /// </summary>
        private readonly IProofKeyCode pkce = new Selviria.IoM.AppFramework.Authentication.OAuth2.Pkce.Sha256ProofKeyCode();

        private readonly ILogger logger;
        public const string LOGTAG = "AUTH";
        private readonly TokenExchange tokenExchange;
        public OAuth2Service(IConfigurationCollection configurations, IWebAuthenticator webAuthenticator,
            IHttpClientFactory httpClientFactory,  IJsonFactory jsonFactory, IMainAndPoolSchedulerPair schedulerPair,
            ILoggerFactory loggerFactory) :
            this(configurations.GetSection<IAuthenticationConfigurationSection>().Configuration, webAuthenticator,
                httpClientFactory, jsonFactory, schedulerPair, loggerFactory) {
        }

        public OAuth2Service(IAuthenticationConfiguration configuration, IWebAuthenticator webAuthenticator, IHttpClientFactory httpClientFactory,
            IJsonFactory jsonFactory, IMainAndPoolSchedulerPair schedulerPair, ILoggerFactory loggerFactory) {
            this.configuration = configuration;
            this.webAuthenticator = webAuthenticator;
            this.jsonFactory = jsonFactory;
            this.schedulerPair = schedulerPair;

            logger = loggerFactory.CreateLogger(LOGTAG);

            
            // The token endpoint is read once here, so the configuration must supply it at
            // construction; every later exchange posts to this same URI.
            this.tokenExchange = new TokenExchange(
                httpClientFactory, jsonFactory, configuration.AccessTokenEndpoint
                );
        }

        /// <summary>
        /// Off by default. When set, the login URI carries the code challenge and the token request
        /// carries the matching verifier.
        /// </summary>
        public bool UsePkce { get; set; }

        /// <summary>
        /// The order is required: the challenge created first is used both in the login URI and in
        /// the code exchange, so the verifier sent later matches the challenge the server saw.
        /// </summary>
        public async Task<TokenPair> AuthenticateAsync() {
            var challenge = pkce.CreateNewChallenge();

            var loginUri = BuildLoginUri(challenge);

            var code = await RequestLoginCode(loginUri).ConfigureAwait(false);

            var rawAccessTokenResponse = await ExchangeLoginCodeWithAccessToken(code, challenge).ConfigureAwait(false);

            var accessToken = ParseAccessToken(rawAccessTokenResponse);
            var refreshToken = ParseRefreshToken(rawAccessTokenResponse);

            var pair = new TokenPair(accessToken, refreshToken);
            return pair;
        }

        /// <summary>
        /// Sends the user's name and password straight to the token endpoint with the password
        /// grant, without a browser. Exceptions from the exchange are written to the console and
        /// rethrown unchanged.
        /// </summary>
        public async Task<TokenPair> GetAccessTokenWithUserCredentials(string username, string password) {

            var request = new Dictionary<string, string>() {
                ["grant_type"] = "password",
                ["client_id"] = configuration.ClientId,
                ["client_secret"] = configuration.ClientSecret,
                ["password"] = password,
                ["username"] = username
            };

            WebAuthenticatorResult raw_result;
            try {
                raw_result = await tokenExchange.SendAsync(request).ConfigureAwait(false);
            }
            catch (Exception ex) {
                Console.WriteLine(ex);
                throw;
            }

            var accessToken = ParseAccessToken(raw_result);
            var refreshToken = ParseRefreshToken(raw_result);

            var pair = new TokenPair(accessToken, refreshToken);
            return pair;
        }

        /// <summary>
        /// An invalid refresh token is rejected before any request is made.
        /// </summary>
        public async Task<TokenPair> RefreshAccessTokenAsync(Token refreshToken) {
            if (!refreshToken.Valid) {
                throw new AuthenticationFailedException("The given refresh token is not valid");
            }

            var request = new Dictionary<string, string>() {
                ["grant_type"] = "refresh_token",
                ["client_id"] = configuration.ClientId,
                ["client_secret"] = configuration.ClientSecret,
                ["refresh_token"] = refreshToken.Value
            };
            
            var raw_result = await tokenExchange.SendAsync(request).ConfigureAwait(false);

            var accessToken = ParseAccessToken(raw_result);
            // If the server returns no new refresh token, the one passed in is kept, so the result
            // still holds a refresh token for the next refresh.
            refreshToken = ParseRefreshToken(raw_result) ?? refreshToken;

            var pair = new TokenPair(accessToken, refreshToken);
            return pair;
        }

        /// <summary>
        /// For example, with UsePkce off the query holds only client_id and response_type=code;
        /// with it on, code_challenge and code_challenge_method are added.
        /// </summary>
        private Uri BuildLoginUri(CodeChallengePair challenge) {
            var queryStringContent = new Dictionary<string, string>() {
                ["client_id"] = configuration.ClientId,
                ["response_type"] = "code"
            };

            if (this.UsePkce) {
                queryStringContent["code_challenge"] = challenge.Challenge;
                queryStringContent["code_challenge_method"] = challenge.Method;
            }

            var uriBuilder = new UriBuilder(configuration.AuthorizationEndpoint).SetQueryString(queryStringContent);

            return uriBuilder.Uri;
        }

        /// <summary>
        /// Any exception raised while parsing the redirect or showing the login is wrapped in
        /// AuthenticationFailedException, with the original as the inner exception.
        /// </summary>
        private async Task<string> RequestLoginCode(Uri loginUri) {
            WebAuthenticatorResult raw_result;
            try {

                var callbackUrl = new Uri(configuration.Redirect);
                // StartOnMain yields a task of a task; Unwrap flattens it so that the await waits
                // for the login itself and not just for its start on the main scheduler.
                var mainBoundTask = schedulerPair.StartOnMain(() =>
                    webAuthenticator.AuthenticateAsync(loginUri, callbackUrl));
                raw_result = await mainBoundTask.Unwrap().ConfigureAwait(false) ;

            }
            catch (Exception ex) {
                throw new AuthenticationFailedException("Failed to let the user perform a login", ex);
            }

            // A null result and a result without a code entry both count as failure.
            var code = raw_result?.Get("code");

            if (code == null) {
                throw new AuthenticationFailedException("No authorization code has been retrieved after performing a login");
            }

            return code;
        }
        
        /// <summary>
        /// Represents the assumed lifetime of a refresh token.
        ///
        /// It's required to calculate the expiration time if it's not returned by the server.
        /// </summary>
        private static readonly TimeSpan REFRESHTOKEN_ASSUMED_EXPIRES = TimeSpan.FromDays(30);

        /// <summary>
        /// Sends the same configured redirect that the login used. The verifier is added only with
        /// UsePkce, as in BuildLoginUri.
        /// </summary>
        private Task<WebAuthenticatorResult> ExchangeLoginCodeWithAccessToken(string code, CodeChallengePair challenge) {

            var request = new Dictionary<string, string>() {
                ["grant_type"] = "authorization_code",
                ["code"] = code,
                ["redirect_uri"] = configuration.Redirect,
                ["client_id"] = configuration.ClientId,
                ["client_secret"] = configuration.ClientSecret
            };
            
            if (UsePkce) {
                request["code_verifier"] = challenge.Verifier;
            }

            return tokenExchange.SendAsync(request);
        }


        /// <summary>
        /// TokenExchange already rejects a missing access token, so here the check that matters is
        /// the expiry; a reply without one raises ServerResponseException.
        /// </summary>
        private static Token ParseAccessToken(WebAuthenticatorResult rawToken) {

            if(rawToken.AccessToken == null) {
                throw new ServerResponseException("Response did not contain value for \"AccessToken\"");
            }
            if(rawToken.ExpiresIn == null) {
                throw new ServerResponseException("Response did not contain value for \"ExpiresIn\"");
            }

            return new Token(rawToken.AccessToken, rawToken.ExpiresIn.Value);
        }

        /// <summary>
        /// A missing refresh token yields null rather than an error. Without a server expiry, one
        /// is assumed 30 days ahead: a reply at noon UTC on day 1 gets an expiry of noon UTC on day
        /// 31.
        /// </summary>
        private static Token? ParseRefreshToken(WebAuthenticatorResult rawToken) {
            if(rawToken.RefreshToken == null) {
                return null;
            }

            var expires = rawToken.RefreshTokenExpiresIn ?? DateTimeOffset.UtcNow.Add(REFRESHTOKEN_ASSUMED_EXPIRES);

            return new Token(rawToken.RefreshToken, expires);
        }
    }
}
