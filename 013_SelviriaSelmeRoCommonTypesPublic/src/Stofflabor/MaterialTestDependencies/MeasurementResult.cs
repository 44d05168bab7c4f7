/*
 * Holds one value within a Measurement, tagged with its own id, the operation that produced it and
 * a numeric position; position and value are both nullable.
 */
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.MaterialTestDependencies
{
    public class MeasurementResult
    {
        [JsonProperty("id")]
        public string id { get; set; }

        [JsonProperty("operation")]
        public string operation { get; set; }

        [JsonProperty("position")]
        public double? position { get; set; }

        [JsonProperty("value")]
        public double? value { get; set; }
    }
}
