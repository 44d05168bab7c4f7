/*
 * Meta block of a request envelope, written as a single version field; Request.For fills it with
 * the gateway API version.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Selviria.IoM.AppFramework.Licensing.Server.Dto
{
    [ExcludeFromCodeCoverage]
    internal sealed class RequestMeta
    {
        public RequestMeta(long version)
        {
            Version = version;
        }

        [JsonProperty("version")]
        public long Version { get; }
    }
}
