/*
 * Holds two double values and the time of the last anomaly, written to JSON under lower-camel
 * names that differ from the property names.
 */
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies;
#nullable enable
public class ArgusXTOnlineState
{
    [JsonProperty("pT1ValueWidth")]
    public double? PT1ValueWidth { get; set; }
    [JsonProperty("pT1ValueAngle")]
    public double? PT1ValueAngle { get; set; }
    [JsonProperty("lastAnomalyAt")]
    public DateTimeOffset? LastAnomalyAt { get; set; }
}
