/*
 * Envelope that pairs a payload with a meta block carrying the API version, the shape every
 * gateway call sends.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Selviria.IoM.AppFramework.Licensing.Server.Dto
{
    [ExcludeFromCodeCoverage]
    internal static class Request
    {
        /// <summary>
        /// Stamps the version from GatewayConnection.API_VERSION, which is 1, so call sites only
        /// supply the data.
        /// </summary>
        public static Request<T> For<T>(T data) where T : class => new Request<T>(new RequestMeta(GatewayConnection.API_VERSION), data);
    }

    [ExcludeFromCodeCoverage]
    internal sealed class Request<T> where T : class
    {
        public Request(RequestMeta meta, T data)
        {
            Meta = meta;
            Data = data;
        }

        [JsonProperty("meta")]
        public RequestMeta Meta { get; }

        [JsonProperty("data")]
        public T Data { get; }
    }
}
