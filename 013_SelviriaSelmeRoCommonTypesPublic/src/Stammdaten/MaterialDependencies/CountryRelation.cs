/*
 * Links a material to a country under a name, with a status, a print priority and a publish time
 * read through ESDateTimeConverter, and implements ICountryRelation.
 */
using System;
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Stammdaten.MaterialDependencies
{
    public class CountryRelation : ICountryRelation
    {
        public string id { get; set; }

        [JsonProperty("country")]
        public string country { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }

        public string status { get; set; }

        /// <summary>
        /// Stored as text, so an ordinal sort on it puts "10" before "9".
        /// </summary>
        public string printPriority { get; set; }

        [JsonConverter(typeof(ESDateTimeConverter))]
        public DateTime? publishedAt { get; set; }
    }
}
