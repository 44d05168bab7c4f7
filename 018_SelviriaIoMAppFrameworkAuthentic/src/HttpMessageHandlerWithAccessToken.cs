using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Authentication.Exceptions;
using Selviria.IoM.AppFramework.Authentication.Models;
using Selviria.IoM.AppFramework.Core.Timers;

namespace Selviria.IoM.AppFramework.Authentication
{
    /// <summary>
    /// Http message handler for attaching access tokens to requests via Bearer auth schema.
    ///
    /// Requests are automatically retried with a new accesstoken, should the attempt fail with an invalid accesstoken
    /// error (HTTP Code 401). @see https://stackoverflow.com/questions/34260226/when-http-error-is-4015-it-is-the-correct-solution-to-try-again-multiple-times
    /// The second attempt will result in a definite failure, if a new accesstoken is not available.
    /// </summary>
    public sealed class HttpMessageHandlerWithAccessToken : DelegatingHandler
    {
        private const string HEADER_AUTH_BEARER = "Bearer";

        private readonly IAuthenticationService authenticationService;
        private readonly ITimeSource timeSource;

        public HttpMessageHandlerWithAccessToken(
            IAuthenticationService authenticationService,
            ITimeSource timeSource,
            HttpClientHandler clientHandler)
            : base(clientHandler)
        {
            this.authenticationService = authenticationService;
            this.timeSource = timeSource;
        }

        private async Task SetBearerAuthenticationHeader(HttpRequestMessage message)
        {
            var token = await GetValidAccessTokenAsync()
                .ConfigureAwait(false);

            message.Headers.Authorization = new AuthenticationHeaderValue(HEADER_AUTH_BEARER, token.Value);
        }

        private async Task<Token> GetValidAccessTokenAsync()
        {
            var token = await authenticationService.GetAccessTokenAsync().ConfigureAwait(false);

            if (token == null)
            {
                throw new AuthenticationFailedException("No accesstoken returned by the authentication service. " +
                                                        "You may have to perform a login");
            }

            // Checked against the injected time source. Throwing here stops the request from being
            // sent without a usable token, and the exception leaves SendAsync.
            if (!token.ValidAt(timeSource.UtcNow))
            {
                throw new AuthenticationFailedException("The accesstoken returned by the authentication service" +
                                                        " is currently not valid. You may have to perform a login");
            }

            return token;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // attempts starts at 1 and grows only after a 401 with a token to invalidate, so at
            // most two sends happen: a second 401 makes attempts 3 and the loop exits with that
            // response.
            var attempts = 1;
            HttpResponseMessage response;

            do
            {
                // Try up to 2 times to execute the request
                // The first execution might result in an auth error (401)
                // The second attempt might be due to a rotation of an accesstoken by the auth service
                await SetBearerAuthenticationHeader(request).ConfigureAwait(false);
                response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
                // Every status other than 401, including other errors, is returned to the caller
                // unchanged.
                if (response.StatusCode != HttpStatusCode.Unauthorized)
                {
                    // Success, no error condition
                    break;
                }

                // A null token means nothing is stored, so the 401 is returned without a retry.
                var invalidAccessToken = await authenticationService.GetAccessTokenAsync().ConfigureAwait(false);
                if (invalidAccessToken == null)
                {
                    // Failure, we don't have an accesstoken. Bail out!
                    break;
                }

                // Invalidate the token, so the authentication service may return a new one. This is used for refreshing the
                // accesstoken
                await authenticationService.InvalidateAccessTokenAsync(invalidAccessToken).ConfigureAwait(false);
                // On the second pass SetBearerAuthenticationHeader can throw if no valid token is
                // available after the invalidation.
                attempts++;
            } while (attempts <= 2);

            return response;
        }
    }
}
