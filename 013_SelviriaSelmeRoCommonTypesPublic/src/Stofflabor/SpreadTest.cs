/*
 * Stores one spread test as a GeneralHeader document in the "spreadTest" collection, keyed by
 * spreadTestId. It ties the test to its delivery, supply, project, files, material test and
 * machine. It also records the Setting entries used, the mounting and rotation values, reference
 * throwing values, coefficient of variation data and summary statistics. spreadTestExtension is
 * only a DbRef, not the extension data itself. FromJson builds an instance through the shared
 * Converter.Settings.
 */
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadTestDependencies;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor
{
    public class SpreadTest : GeneralHeader
    {
        [JsonProperty("spreadTestId")]
        public int? spreadTestId { get; set; }

        /// <summary>
        /// Holds a reference rather than the data; resolving it is up to the callers.
        /// </summary>
        public DbRef spreadTestExtension { get; set; }

        /// <summary>
        /// deliveryDate passes through ESDateTimeConverter; the order of the two attributes makes
        /// no difference.
        /// </summary>
        [JsonConverter(typeof(ESDateTimeConverter))]
        [JsonProperty("deliveryDate")]
        public DateTime? deliveryDate { get; set; }

        [JsonProperty("supplyId")]
        public int? supplyId { get; set; }

        [JsonProperty("projectNo")]
        public string projectNo { get; set; }

        [JsonProperty("files")]
        public List<string> files { get; set; }

        [JsonProperty("referenceThrowingAngle50")]
        public double? referenceThrowingAngle50 { get; set; }

        [JsonProperty("referenceThrowingWidth50")]
        public double? referenceThrowingWidth50 { get; set; }

        [JsonProperty("coefficientOfVariationDistribution")]
        public List<CoefficientOfVariationDistribution> coefficientOfVariationDistribution { get; set; }

        [JsonProperty("coefficientOfVariationDistributionType")]
        public string coefficientOfVariationDistributionType { get; set; }

        [JsonProperty("materialTest")]
        public MaterialTest materialTest { get; set; }

        [JsonProperty("machine")]
        public Machine machine { get; set; }

        [JsonProperty("settings")]
        public List<Setting> settings { get; set; }

        [JsonProperty("spreadManner")]
        public string spreadManner { get; set; }

        [JsonProperty("testUsage")]
        public string testUsage { get; set; }

        [JsonProperty("discUsage")]
        public string discUsage { get; set; }

        /// <summary>
        /// lafetteMountingPoint and sumGramm are non-nullable. JSON that lacks them yields 0, a
        /// serialized instance always writes a number, and that 0 cannot be told apart from a real
        /// zero.
        /// </summary>
        [JsonProperty("lafetteMountingPoint")]
        public int lafetteMountingPoint { get; set; }

        public double? ptoSpeed { get; set; }

        public double? rotationSpeed { get; set; }

        /// <summary>
        /// RotationAngles holds start and end as non-null doubles, but the whole object can still
        /// be null.
        /// </summary>
        public RotationAngles rotationAngle { get; set; }

        [JsonProperty("mountingAltitude")]
        public double? mountingAltitude { get; set; }

        [JsonProperty("mountingSlope")]
        public double? mountingSlope { get; set; }

        [JsonProperty("spreadTestStatistics")]
        public SpreadTestStatistics spreadTestStatistics { get; set; }

        public string machineNo { get; set; }

        public double sumGramm { get; set; }

        [JsonProperty("dataOrigin")]
        public string dataOrigin { get; set; }

        public override string collection
        {
            get
            {
                return "spreadTest";
            }
        }

        /// <summary>
        /// Returns spreadTestId, which SpreadTestExtension also returns as its collection id; the
        /// collection name keeps the two apart.
        /// </summary>
        public override int? collectionId
        {
            get
            {
                return spreadTestId;
            }
        }

        /// <summary>
        /// Deserializes with Converter.Settings so that any converters registered there apply. A
        /// null string throws ArgumentNullException, and the JSON literal null yields null.
        /// </summary>
        public static SpreadTest FromJson(string json) => JsonConvert.DeserializeObject<SpreadTest>(json, Converter.Settings);
    }
}
