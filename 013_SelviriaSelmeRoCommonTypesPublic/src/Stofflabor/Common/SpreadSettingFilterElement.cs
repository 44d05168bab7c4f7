/*
 * One spread setting attached to an app filter entry: disc type, working width in metres and in
 * feet, setting id and a maximum-width flag. Each property uses the same lower-camel name for JSON
 * and for BSON, so both formats store identical field names.
 */
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;

public class SpreadSettingFilterElement
{
    [JsonProperty("discType")]
    [BsonElement("discType")]
    public string? DiscType { get; set; }

    [JsonProperty("workingWidthMeter")]
    [BsonElement("workingWidthMeter")]
    public double? WorkingWidthMeter { get; set; }
    [JsonProperty("workingWidthFoot")]
    [BsonElement("workingWidthFoot")]
    public double? WorkingWidthFoot { get; set; }
    [JsonProperty("spreadSettingId")]
    [BsonElement("spreadSettingId")]
    public string? SpreadSettingId { get; set; }
    [JsonProperty("isMaximumWorkingWidth")]
    [BsonElement("isMaximumWorkingWidth")]
    public bool? IsMaximumWorkingWidth { get; set; }
}
