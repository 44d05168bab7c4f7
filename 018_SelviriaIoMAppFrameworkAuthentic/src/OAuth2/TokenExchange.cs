/*
 * Posts a form-encoded token request to one fixed endpoint and turns the JSON reply, read as a
 * string dictionary, into a WebAuthenticatorResult. The HTTP client and the JSON deserializer are
 * taken by name from their factories on each call.
 */
using Xamarin.Essentials;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Selviria.IoM.AppFramework.Authentication.Exceptions;
using Selviria.IoM.AppFramework.Core.Http;
using Selviria.IoM.AppFramework.Core.Json;

namespace Selviria.IoM.AppFramework.Authentication.OAuth2 {

    internal sealed class TokenExchange {
        private readonly IHttpClientFactory http;
        private readonly IJsonFactory json;
        private readonly Uri endpointUri;

        public TokenExchange(IHttpClientFactory http, IJsonFactory json, Uri endpointUri) {
            this.http = http;
            this.json = json;
            this.endpointUri = endpointUri;
        }

        public async Task<WebAuthenticatorResult> SendAsync(IReadOnlyCollection<KeyValuePair<string, string>> request,
            CancellationToken cancellationToken = default) {
            // The request message and its form content are disposed when the method returns.
            using var requestMessage = new HttpRequestMessage(HttpMethod.Post, endpointUri) {
                Content = new FormUrlEncodedContent(request),
            };
            var client = http.CreateClient(AuthenticationNames.HTTP_CLIENT_NAME);
            // Every exception in this block reaches callers wrapped in
            // AuthenticationFailedException. This includes the ServerResponseException and
            // AuthenticationFailedException thrown by ProcessResult, as well as any cancellation.
            try {
                var deserializer = json.CreateDeserializer(AuthenticationNames.JSON_NAME);
                var result = await client.SendForJsonResultAsync<Dictionary<string, string>>(
                    requestMessage, deserializer, cancellationToken
                    ).ConfigureAwait(false);
                return ProcessResult(result);
            }
            catch (Exception ex) {
                throw new AuthenticationFailedException("Failed to exchange a token", ex);
            }
        }

        private static WebAuthenticatorResult ProcessResult(IDictionary<string, string> rawResult) {
            if (rawResult == null) {
                throw new ServerResponseException("No result has been received");
            }

            var authenticationResult = new WebAuthenticatorResult(rawResult);
            if (authenticationResult.AccessToken == null) {
                throw new AuthenticationFailedException("No access token has been returned");
            }

            return authenticationResult;
        }
    }
}
