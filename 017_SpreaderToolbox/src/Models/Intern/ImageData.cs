/*
 * Wraps a single string that JSON maps to the "value" property.
 */
using Newtonsoft.Json;

namespace SpreaderToolbox.Models.Intern
{
    public class ImageData
    {
        [JsonProperty("value")] public string Value { get; set; }
    }
}
