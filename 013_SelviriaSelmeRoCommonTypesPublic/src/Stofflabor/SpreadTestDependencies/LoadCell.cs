/*
 * Holds one load cell reading: the cell's distance and the mass it recorded, both non-nullable, so
 * missing values read as 0.
 */
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadTestDependencies
{
    public class LoadCell
    {
        [JsonProperty("distance")]
        public double distance { get; set; }

        [JsonProperty("mass")]
        public double mass { get; set; }
    }
}
