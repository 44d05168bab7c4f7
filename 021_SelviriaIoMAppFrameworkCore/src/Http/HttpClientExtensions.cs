using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core.Json;

namespace Selviria.IoM.AppFramework.Core.Http
{
    /// <summary>
    /// An HTTP response together with its body read as JSON.
    /// </summary>
    public sealed class JsonHttpResponse<T>
    {
        public JsonHttpResponse(HttpResponseMessage response, T? result)
        {
            Response = response;
            Result = result;
        }

        public HttpResponseMessage Response { get; }

        /// <summary>
        /// The body, or default if it is empty or no JSON of <typeparamref name="T"/>.
        /// </summary>
        public T? Result { get; }
    }

    public static class HttpClientExtensions
    {
        /// <summary>
        /// Sends the request and reads the body of a successful response as JSON.
        /// </summary>
        /// <exception cref="HttpRequestException">The request failed or the status is no success.</exception>
        public static async Task<T?> SendForJsonResultAsync<T>(this HttpClient client, HttpRequestMessage request, IJsonDeserializer deserializer, CancellationToken cancellationToken = default)
        {
            using var response = await client.SendAsync(request, cancellationToken).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            var content = await response.Content.ReadAsByteArrayAsync(cancellationToken).ConfigureAwait(false);
            return content.Length == 0 ? default : deserializer.Deserialize<T>(content);
        }

        /// <summary>
        /// Sends the request and reads the body as JSON whatever the status, so error bodies can
        /// be read too; a body that is no such JSON leaves the result default.
        /// </summary>
        public static async Task<JsonHttpResponse<T>> SendForJsonHttpResponseAsync<T>(this HttpClient client, HttpRequestMessage request, IJsonDeserializer deserializer, CancellationToken cancellationToken = default)
        {
            var response = await client.SendAsync(request, cancellationToken).ConfigureAwait(false);
            var content = await response.Content.ReadAsByteArrayAsync(cancellationToken).ConfigureAwait(false);
            T? result = default;
            if (content.Length > 0)
            {
                try
                {
                    result = deserializer.Deserialize<T>(content);
                }
                catch (System.Exception)
                {
                    // Not JSON of this shape: the caller judges the response by its status.
                }
            }
            return new JsonHttpResponse<T>(response, result);
        }
    }
}
