/*
 * Refers to a disc through a DbRef and adds short and long adjustments plus a transform type
 * string. The JSON names are pinned with JsonProperty to match the property names.
 */
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiscDependencies;
public class IdenticalDisc
{
    [JsonProperty("adjustmentShort")]
    public double? adjustmentShort { get; set; }
    [JsonProperty("adjustmentLong")]
    public double? adjustmentLong { get; set; }
    [JsonProperty("discTransformType")]
    public string? discTransformType { get; set; }
    [JsonProperty("disc")]
    public DbRef? disc { get; set; }
}
