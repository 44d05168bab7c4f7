/*
 * Pairs xPos with mass. ToString prints both, so xPos 2 and mass 0.5 give "x=>2 mass=>0.5".
 */
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;

public class XPosMassPair
{
    [JsonProperty("mass")]
    public double? mass { get; set; }
    [JsonProperty("xPos")]
    public double? xPos { get; set; }
    public override string ToString() {
        return $"x=>{xPos} mass=>{mass}" ;
    }
}
