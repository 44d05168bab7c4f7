/*
 * Describes one line of a Supply: a Material with its name extension and print name, the delivered
 * amount, a stock level, the consumptions drawn against it, notes and customer information.
 */
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.MaterialTestDependencies
{
    public class SupplyRow
    {
        [JsonProperty("amountKg")]
        public double? amountKg { get; set; }
        /// <summary>
        /// stockLevel is a stored value and is not computed here from amountKg and consumptions.
        /// </summary>
        public double? stockLevel { get; set; }
        public List<Consumption> consumptions { get; set; }
        [JsonProperty("id")]
        public string id { get; set; }
        [JsonProperty("materialNameExtension")]
        public string materialNameExtension { get; set; }
        [JsonProperty("material")]
        public Material material { get; set; }
        /// <summary>
        /// The JSON key is the singular note while the property is notes, so the list is read from
        /// and written to note.
        /// </summary>
        [JsonProperty("note")]
        public List<Note> notes { get; set; }
        [JsonProperty("customerInformation")]
        public string customerInformation { get; set; }
        [JsonProperty("materialPrintName")]
        public string materialPrintName { get; set; }
    }
}
