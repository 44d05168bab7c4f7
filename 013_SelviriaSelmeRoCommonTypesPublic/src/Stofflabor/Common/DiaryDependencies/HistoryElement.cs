/*
 * A history entry that extends DbRef with mobile test kit readings, a spread setting, a creation
 * time, an origin, a location, a back reference to its diary and anomaly values. Each property is
 * PascalCase in code but mapped to a camelCase name in both BSON and JSON, so MongoDB documents
 * and JSON share the same keys.
 */
using System;
using System.Collections.Generic;
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies.Anomaly;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies
{
    public class HistoryElement : DbRef
    {
        [BsonElement("mobileTestkitValues")]
        [JsonProperty("mobileTestkitValues")]
        public List<MobileTestKitValues> MobileTestkitValues { get; set; }
        
        [BsonElement("spreadSetting")]
        [JsonProperty("spreadSetting")]
        public SpreadSetting SpreadSetting { get; set; }
        
        /// <summary>
        /// Unlike the master-data dates this has no ESDateTimeConverter, so JSON uses Newtonsoft's
        /// default DateTime handling.
        /// </summary>
        [BsonElement("createdAt")]
        [JsonProperty("createdAt")]
        public DateTime? CreatedAt { get; set; }
        
        [BsonElement("origin")]
        [JsonProperty("origin")]
        public string Origin { get; set; }
        
        [BsonElement("location")]
        [JsonProperty("location")]
        public Location Location { get; set; }
        
        /// <summary>
        /// A DbRef back to the diary, while the entry itself is also a DbRef through its base
        /// class.
        /// </summary>
        [BsonElement("diaryReference")]
        [JsonProperty("diaryReference")]
        public DbRef DiaryReference { get; set; }
        
        [BsonElement("anomalyValues")]
        [JsonProperty("anomalyValues")]
        public AnomalyValues AnomalyValues { get; set; }
    }
    
}
