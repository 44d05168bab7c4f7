/*
 * Bundles a counter with anomaly details measured against a reference and against a lane. The
 * detail fields carry identical BSON and JSON names.
 */
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies.Anomaly
{
    public class AnomalyValues
    {
        /// <summary>
        /// An unsigned counter, so it can't go below 0; without attributes it serialises as
        /// "counter".
        /// </summary>
        public uint counter { get; set; }
        
        [BsonElement("anomalyByReference")]
        [JsonProperty("anomalyByReference")]
        public AnomalyByReference anomalyByReference { get; set; }
        
        [BsonElement("anomalyByLane")]
        [JsonProperty("anomalyByLane")]
        public AnomalyByLane anomalyByLane { get; set; }
    }
}
