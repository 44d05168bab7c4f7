/*
 * Reference to a resource by type and optional id, without attributes; the id key is dropped from
 * the JSON when null.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Selviria.IoM.AppFramework.Licensing.Server.Dto
{
    [ExcludeFromCodeCoverage]
    internal sealed class ResourceIdentifier
    {
        /// <summary>
        /// Leaving the id at its default of null produces an object with only a type field.
        /// </summary>
        public ResourceIdentifier(string type, string? id = null)
        {
            Type = type;
            Id = id;
        }

        [JsonProperty("type")]
        public string Type { get; }

        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public string? Id { get; }
    }
}
