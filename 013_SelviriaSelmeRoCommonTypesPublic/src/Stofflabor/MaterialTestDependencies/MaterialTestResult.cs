/*
 * Holds a flat set of numeric readings from one material test, plus an id and a creation time, and
 * implements IMaterialTestResult. Every reading is a double?, so a value that was not taken stays
 * null rather than becoming 0.
 */
using Selviria.SelmeRo.CommonTypes.Public.Common;
using MongoDB.Bson.IO;
using Newtonsoft.Json;
using System;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.MaterialTestDependencies
{
    public class MaterialTestResult : IMaterialTestResult
    {
        public string id { get; set; }

        public double? airTemperature { get; set; }
        public double? airHumidity { get; set; }
        public double? newtonMeter { get; set; }
        public double? cone { get; set; }
        public double? angle { get; set; }
        public double? speed { get; set; }
        public double? weight1L { get; set; }
        public double? padHeight { get; set; }
        /// <summary>
        /// These properties carry no JsonProperty attributes, so their JSON names come from the
        /// property names themselves. Renaming one, such as the spelling weigth1K, changes which
        /// JSON key it binds to.
        /// </summary>
        public double? weigth1K { get; set; }
        public double? massAma { get; set; }
        public double? massStd { get; set; }
        public double? factor { get; set; }
        public double? humidity { get; set; }
        public double? quantityDare1 { get; set; }
        public double? quantityDare16 { get; set; }
        public double? compact { get; set; }
        public double? kdMittel { get; set; }
        public double? kdStdabw { get; set; }
        public double? awMittel { get; set; }
        public double? awStdabw { get; set; }
        public double? reindichte { get; set; }
        public double? kornfestMittel { get; set; }
        /// <summary>
        /// The ac values come in triples at 05, 50 and 95, and estimatedAcWeite50 is a separate
        /// field next to the measured acWeite50.
        /// </summary>
        public double? acWinkel05 { get; set; }
        public double? acWinkel50 { get; set; }
        public double? acWinkel95 { get; set; }
        public double? acWeite05 { get; set; }
        public double? acWeite50 { get; set; }
        public double? acWeite95 { get; set; }
        public double? estimatedAcWeite50 { get; set; }
        /// <summary>
        /// createdAt goes through ESDateTimeConverter, unlike the plain numeric fields.
        /// </summary>
        [JsonConverter(typeof(ESDateTimeConverter))]
        public DateTime? createdAt { get; set; }
    }
}
