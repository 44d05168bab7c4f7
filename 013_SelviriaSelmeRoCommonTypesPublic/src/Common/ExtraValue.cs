/*
 * Named optional number serialized to JSON as "key" and "value". A null value stays null rather
 * than becoming zero.
 */
using Selviria.SelmeRo.CommonTypes.Public.Calculation;
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Common
{
    public class ExtraValue
    {
        [JsonProperty(PropertyName = "key")]
        public string key { get; set; }
        [JsonProperty(PropertyName = "value")]
        public double? value { get; set; }
    }
}
