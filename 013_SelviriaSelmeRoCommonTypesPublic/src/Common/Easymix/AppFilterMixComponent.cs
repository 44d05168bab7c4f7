using System.Net.Http.Headers;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Common.Easymix
{
    /// <summary>
    /// Mix component; only Amount is required, and it is stored as "amount" in both BSON and JSON.
    /// </summary>
    public class AppFilterMixComponent : AppFilterElement
    {
        /// <summary>
        /// Strength in trolley, only this property is obligatory for an AppFilterMixComponent.<para/>
        /// All other properties are optional other mathematic formulas or requests could calulate them otherwise <para/>
        /// in case the dropping point and the corresponding stofflabor.SpreadSetting exists.
        /// </summary>
        [BsonElement("amount")]
        [JsonProperty("amount")]
        public double? Amount { get; set; }
    }

}
