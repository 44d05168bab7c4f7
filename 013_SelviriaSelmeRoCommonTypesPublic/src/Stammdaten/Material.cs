/*
 * A master-data record for a spreading material, built on GeneralHeader, with name, sample and
 * material types, country of origin, data origin and product code. It embeds its manufacturer
 * Address, one Nutrient set and a list of CountryRelation entries. It reports "material" as its
 * collection with materialId as id.
 */
using System.Collections.Generic;
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten.MaterialDependencies;
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Stammdaten
{
    public class Material : GeneralHeader
    {
        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("materialId")] public int? materialId { get; set; }

        [JsonProperty("sampleType")]
        public string sampleType { get; set; }

        [JsonProperty("materialType")]
        public string materialType { get; set; }

        [JsonProperty("countryOrigin")]
        public string countryOrigin { get; set; }

        [JsonProperty("dataOrigin")]
        public string dataOrigin { get; set; }

        [JsonProperty("productCode")]
        public string productCode { get; set; }

        [JsonProperty("manufacturer")]
        public Address manufacturer { get; set; }

        /// <summary>
        /// A single embedded object whose values are each nullable, so a material can give only
        /// some nutrients.
        /// </summary>
        [JsonProperty("nutrient")]
        public Nutrient nutrient { get; set; }

        /// <summary>
        /// One entry per country name relation, each with its own status and publish time; nothing
        /// here prevents two entries for one country.
        /// </summary>
        [JsonProperty("countryRelations")]
        public List<CountryRelation> countryRelations { get; set; }

        public override string collection => "material";
        
        public override int? collectionId => materialId;
    }
}
