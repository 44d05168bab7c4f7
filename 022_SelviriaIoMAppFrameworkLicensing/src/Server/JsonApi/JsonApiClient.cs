/*
 * Sends JSON:API requests over HTTP and turns every outcome into either a usable Response or a
 * JsonApiException. SendAsync serializes the envelope to bytes; Send builds the message, gets a
 * named HttpClient and deserializer and sends it; SanitizeOrThrow then checks what came back.
 * Send, BuildRequestAsync and SanitizeOrThrow are virtual, so a subclass can add headers or
 * retries around them.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Authentication;
using Selviria.IoM.AppFramework.Core.Http;
using Selviria.IoM.AppFramework.Core.Json;
using Selviria.IoM.AppFramework.Licensing.Server.Dto;
using Newtonsoft.Json;

namespace Selviria.IoM.AppFramework.Licensing.Server.JsonApi
{
    internal class JsonApiClient : IJsonApiClient
    {
        /// <summary>
        /// JSON:API media type, used for both the Accept and the Content-Type header.
        /// </summary>
        public const string JSONAPI_CONTENTTYPE = "application/vnd.api+json";

        private readonly IHttpClientFactory clientFactory;

        private readonly IJsonFactory jsonFactory;


        public JsonApiClient(IHttpClientFactory clientFactory, IJsonFactory jsonFactory)
        {
            this.clientFactory = clientFactory;
            this.jsonFactory = jsonFactory;
        }

        /// <summary>
        /// Other failures inside the try, including cancellation and network errors, are rethrown
        /// as REQUEST_FAILED with the original as inner exception; serialization runs before the
        /// try, so its exceptions escape unwrapped.
        /// </summary>
        public async Task<Response<TResponse>> SendAsync<TRequest, TResponse>(HttpMethod method, Uri requestUri, Request<TRequest> request, CancellationToken cancellationToken = default) where TRequest : class where TResponse : class
        {
            var payload = SerializePayload(request);

            try
            {
                var deserialized = await Send<TRequest, TResponse>(method, requestUri, payload, cancellationToken).ConfigureAwait(false);
              
                return SanitizeOrThrow(deserialized);
            }
            catch (Exception ex) when (ex is not JsonApiException)
            {
                throw new JsonApiException(ClientErrorCode.REQUEST_FAILED, ex.Message, innerException: ex);
            }
        }

        /// <summary>
        /// Uses the serializer registered under LicensingGateway.JSON_SERIALIZER_NAME, the same
        /// name Send uses to get the deserializer.
        /// </summary>
        private byte[] SerializePayload<T>(Request<T> request) where T : class
        {
            var serializer = jsonFactory.CreateSerializer(Server.LicensingGateway.JSON_SERIALIZER_NAME);
            return serializer.SerializeToBytes(request);
        }

        protected virtual async Task<JsonHttpResponse<Response<TResponse>>> Send<TRequest, TResponse>(HttpMethod method, Uri requestUri, byte[] payload, CancellationToken cancellationToken = default) where TRequest : class where TResponse : class
        {
            var requestMessage = await BuildRequestAsync(method, requestUri, payload).ConfigureAwait(false);

            // Client and deserializer are resolved by name on every call rather than stored in
            // fields.
            var client = clientFactory.CreateClient(Server.LicensingGateway.HTTP_CLIENT_NAME);
            var deserializer = jsonFactory.CreateDeserializer(Server.LicensingGateway.JSON_SERIALIZER_NAME);

            return await client.SendForJsonHttpResponseAsync<Response<TResponse>>(requestMessage, deserializer, cancellationToken).ConfigureAwait(false);
        }


        /// <summary>
        /// Sets Accept and Content-Type to the JSON:API type and wraps the message in a completed
        /// task, so overrides can do async work such as fetching a token.
        /// </summary>
        protected virtual Task<HttpRequestMessage> BuildRequestAsync(HttpMethod method, Uri requestUri, byte[] payload)
        {
            var contentType = new MediaTypeWithQualityHeaderValue(JSONAPI_CONTENTTYPE);

            var request = new HttpRequestMessage(method, requestUri)
            {
                Headers = { Accept = { contentType } },
                Content = new ByteArrayContent(payload)
                {
                    Headers = { ContentType = contentType },
                },
            };

            return Task.FromResult(request);
        }

        [SuppressMessage("Style", "IDE0022:Use expression body for methods", Justification = "Exceptions should not be returned but thrown")]
        protected virtual Response<TResponse> SanitizeOrThrow<TResponse>(JsonHttpResponse<Response<TResponse>> response) where TResponse : class
        {
            var result = response.Result;

            // A null result means the body could not be read as a Response: with a 2xx status that
            // is a parse failure, otherwise an HTTP error whose status DeriveGatewayError later
            // maps.
            if (result == null)
            {
                if (response.Response.IsSuccessStatusCode)
                {
                    throw new JsonApiException(ClientErrorCode.DESERIALIZATION_FAILED, "Failed to parse the responses content", response.Response.RequestMessage, response.Response);
                }
                else
                {
                    throw new JsonApiException(ClientErrorCode.NON_SUCCESS_HTTP_STATUS_CODE, "The gateway responded with an error", response.Response.RequestMessage, response.Response);
                }
            }

            // An error list takes precedence over any data, whatever the HTTP status.
            if (result.Errors != null && result.Errors.Count > 0)
            {
                throw new JsonApiException(ClientErrorCode.ERROR_RESPONSE, "The gateway server returned errors", response.Response.RequestMessage, response.Response, result.Errors);
            }

            // A body with neither errors nor data counts as an HTTP-level failure;
            // DeriveGatewayError maps the attached status, so a 200 with no data falls to the
            // default and becomes REQUEST_FAILED.
            if (result.Data == null)
            {
                throw new JsonApiException(ClientErrorCode.NON_SUCCESS_HTTP_STATUS_CODE, "The gateway returned no data or errors", response.Response.RequestMessage, response.Response);
            }

            return result;
        }
    }
}
