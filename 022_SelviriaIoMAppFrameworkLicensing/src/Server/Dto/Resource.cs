/*
 * Generic resource with a type name, attributes and optional id, used to wrap outgoing request
 * data and to read license items from responses.
 */
using Newtonsoft.Json;

namespace Selviria.IoM.AppFramework.Licensing.Server.Dto
{
    internal sealed class Resource<T> where T : class
    {
        public Resource(string type, T attributes, string? id = null)
        {
            Type = type;
            Attributes = attributes;

            Id = id;
        }

        [JsonProperty("type")]
        public string Type { get; }

        /// <summary>
        /// Omitted from the JSON when null, as for outgoing license lookups that carry no id.
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public string? Id { get; }

        [JsonProperty("attributes")]
        public T Attributes { get; }
    }
}
