/*
 * Nutrient content of a material, one nullable double per element or compound, each mapped to a
 * lowercase JSON key matching its name. Null means no value was given, which differs from 0.
 * Implements INutrient.
 */
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Stammdaten.MaterialDependencies
{
    public class Nutrient : INutrient
    {
        [JsonProperty("b")]
        public double? b { get; set; }

        /// <summary>
        /// ca, caco3 and cao are separate fields; nothing here derives one from another.
        /// </summary>
        [JsonProperty("ca")]
        public double? ca { get; set; }
        [JsonProperty("caco3")]
        public double? caco3 { get; set; }

        [JsonProperty("cao")]
        public double? cao { get; set; }

        [JsonProperty("cu")]
        public double? cu { get; set; }

        [JsonProperty("fe")]
        public double? fe { get; set; }

        /// <summary>
        /// The only non-numeric field, identifying this nutrient set.
        /// </summary>
        [JsonProperty("id")]
        public string id { get; set; }

        [JsonProperty("k")]
        public double? k { get; set; }

        [JsonProperty("mgco3")]
        public double? mgco3 { get; set; }

        [JsonProperty("mgo")]
        public double? mgo { get; set; }

        [JsonProperty("mn")]
        public double? mn { get; set; }

        [JsonProperty("n")]
        public double? n { get; set; }

        [JsonProperty("na")]
        public double? na { get; set; }

        /// <summary>
        /// p2o5 and p, like so3 and s, are stored independently with no conversion between them.
        /// </summary>
        [JsonProperty("p2o5")]
        public double? p2o5 { get; set; }

        [JsonProperty("p")]
        public double? p { get; set; }

        [JsonProperty("s")]
        public double? s { get; set; }

        [JsonProperty("so3")]
        public double? so3 { get; set; }

        [JsonProperty("zn")]
        public double? zn { get; set; }
    }
}
