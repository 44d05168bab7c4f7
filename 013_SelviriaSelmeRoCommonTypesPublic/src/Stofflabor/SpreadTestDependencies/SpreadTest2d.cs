/*
 * Holds one point of a two-dimensional spread result: angle, mass and x, y coordinates, all
 * non-nullable doubles that read as 0 when missing.
 */
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadTestDependencies
{
    public class SpreadTest2d
    {
        [JsonProperty("angle")]
        public double angle { get; set; }

        [JsonProperty("mass")]
        public double mass { get; set; }

        [JsonProperty("x")]
        public double x { get; set; }

        [JsonProperty("y")]
        public double y { get; set; }
    }
}
