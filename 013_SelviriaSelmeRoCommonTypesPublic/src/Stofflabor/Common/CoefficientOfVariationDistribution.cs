/*
 * Holds one coefficient-of-variation result together with its throwing angle, working width and
 * the two overlaps, using explicit JSON names.
 */
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Newtonsoft.Json;
namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;

public class CoefficientOfVariationDistribution
{
    [JsonProperty("coefficientOfVariation")]
    public double? coefficientOfVariation { get; set; }
    [JsonProperty("throwingAngle")]
    public double? throwingAngle { get; set; }
    [JsonProperty("workingWidth")]
    public double? workingWidth { get; set; }
    [JsonProperty("innerOverlap")]
    public double? innerOverlap { get; set; }
    [JsonProperty("outerOverlap")]
    public double? outerOverlap { get; set; }

    public override string ToString() {
        return $"{workingWidth}m {coefficientOfVariation:F1}%CV @{throwingAngle}°";
    }
}
