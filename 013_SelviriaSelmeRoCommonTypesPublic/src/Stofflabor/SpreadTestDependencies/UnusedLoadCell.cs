/*
 * Holds only the distance of a load cell, a non-nullable double that defaults to 0.
 */
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadTestDependencies
{
    public class UnusedLoadCell
    {
        [JsonProperty("distance")]
        public double distance { get; set; }
    }
}
