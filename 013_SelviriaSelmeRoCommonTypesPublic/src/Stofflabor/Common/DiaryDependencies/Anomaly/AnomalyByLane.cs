/*
 * Wraps a SpreadingVector delta under the name "delta" in both BSON and JSON, so MongoDB and JSON
 * share one field name.
 */
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies.Anomaly
{
    public class AnomalyByLane
    {
        [BsonElement("delta")]
        [JsonProperty("delta")]
        public SpreadingVector delta { get; set; }
    }
}
