/*
 * Extends JsonApiClient with bearer authentication: each built request takes a token from the
 * authentication service, which must exist and be valid at the current time. Send retries once
 * when the gateway answers 401, invalidating the token in between so the rebuilt request asks the
 * service for its token again.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Authentication;
using Selviria.IoM.AppFramework.Authentication.Models;
using Selviria.IoM.AppFramework.Core.Http;
using Selviria.IoM.AppFramework.Core.Json;
using Newtonsoft.Json;

namespace Selviria.IoM.AppFramework.Licensing.Server.JsonApi
{
    internal sealed class JsonApiClientWithAccessToken : JsonApiClient
    {
        public const string HEADER_AUTH_BEARER = "Bearer";

        private readonly IAuthenticationService authenticationService;

        private readonly Core.Timers.ITimeSource timeSource;


        public JsonApiClientWithAccessToken(IAuthenticationService authenticationService, IHttpClientFactory clientFactory, IJsonFactory jsonFactory, Core.Timers.ITimeSource timeSource) : base(clientFactory, jsonFactory)
        {
            this.authenticationService = authenticationService;
            this.timeSource = timeSource;
        }

        /// <summary>
        /// Runs the base builder first, so the Authorization header is added to a message that
        /// already has its content headers.
        /// </summary>
        protected override async Task<HttpRequestMessage> BuildRequestAsync(HttpMethod method, Uri requestUri, byte[] payload)
        {
            var request = await base.BuildRequestAsync(method, requestUri, payload).ConfigureAwait(false);

            await SetBearerAuthenticationHeader(request).ConfigureAwait(false);

            return request;

        }

        private async Task SetBearerAuthenticationHeader(HttpRequestMessage message)
        {
            var accessToken = await GetValidAccessTokenAsync().ConfigureAwait(false);

            message.Headers.Authorization = new AuthenticationHeaderValue(HEADER_AUTH_BEARER, accessToken.Value);
        }

        /// <summary>
        /// At most two sends take place, and base.Send calls the overridden BuildRequestAsync, so
        /// every attempt sets the header again. Trace: attempt 1 gets 401, the token is
        /// invalidated, attempts becomes 2 and the loop repeats; a second 401 invalidates again,
        /// attempts becomes 3 and that response is returned.
        /// </summary>
        protected override async Task<JsonHttpResponse<Dto.Response<TResponse>>> Send<TRequest, TResponse>(HttpMethod method, Uri requestUri, byte[] payload, CancellationToken cancellationToken = default)
        {
            var attempts = 1;

            JsonHttpResponse<Dto.Response<TResponse>> response;

            do
            {
                response = await base.Send<TRequest, TResponse>(method, requestUri, payload, cancellationToken).ConfigureAwait(false);

                // Any status other than 401, success or failure, is returned without a retry.
                if (response.Response.StatusCode != HttpStatusCode.Unauthorized) break;

                var accessToken = await authenticationService.GetAccessTokenAsync().ConfigureAwait(false);

                // If the service has no token there is nothing to invalidate, so the 401 response
                // is returned as is.
                if (accessToken == null) break;

                await authenticationService.InvalidateAccessTokenAsync(accessToken).ConfigureAwait(false);
            }
            while (++attempts <= 2);

            return response;
        }

        /// <summary>
        /// Throws instead of returning null; SendAsync passes these exceptions through unchanged,
        /// so GatewayConnection reports them as AUTHORIZATION_FAILED.
        /// </summary>
        private async Task<Token> GetValidAccessTokenAsync()
        {
            var accessToken = await authenticationService.GetAccessTokenAsync().ConfigureAwait(false);

            if (accessToken == null)
            {
                throw new JsonApiException(ClientErrorCode.ACCESS_TOKEN_MISSING, "No accesstoken returned by the authentication service. You may have to perform a login");
            }

            if (!accessToken.ValidAt(timeSource.UtcNow))
            {
                throw new JsonApiException(ClientErrorCode.ACCESS_TOKEN_INVALID, "The accesstoken returned by the authentication service is currently not valid. You may have to perform a login");
            }

            return accessToken;
        }
    }
}
