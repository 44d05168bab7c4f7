/*
 * Records one withdrawal from a supply: who made it, when, a title and comment, the amount in
 * kilograms and a project.
 */
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Newtonsoft.Json;
using System;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.MaterialTestDependencies
{
    public class Consumption
    {
        [JsonProperty("author")]
        public string author { get; set; }
        [JsonProperty("comment")]
        public string comment { get; set; }
        /// <summary>
        /// date is read and written through ESDateTimeConverter rather than default Newtonsoft date
        /// handling, and it stays null when absent.
        /// </summary>
        [JsonProperty("date")]
        [JsonConverter(typeof(ESDateTimeConverter))]
        public DateTime? date { get; set; }
        [JsonProperty("title")]
        public string title { get; set; }
        public double? amountKg { get; set; }
        public string project { get; set; }
    }
}
