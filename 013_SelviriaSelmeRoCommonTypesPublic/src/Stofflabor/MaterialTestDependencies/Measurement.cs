/*
 * Represents one measurement run at a station. It is identified by both a string id and a nullable
 * integer measurementId, and it holds the author, creation time, place in the test sequence and
 * the MeasurementResult values it produced.
 */
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.MaterialTestDependencies
{
    public class Measurement
    {
        [JsonProperty("id")]
        public string id { get; set; }

        [JsonProperty("measurementId")]
        public int? measurementId { get; set; }

        [JsonProperty("station")]
        public string station { get; set; }

        [JsonProperty("testSequence")]
        public int? testSequence { get; set; }

        /// <summary>
        /// createdAt is read and written through ESDateTimeConverter.
        /// </summary>
        [JsonProperty("createdAt")]
        [JsonConverter(typeof(ESDateTimeConverter))]
        public DateTime? createdAt { get; set; }

        [JsonProperty("author")]
        public string author { get; set; }

        /// <summary>
        /// The list is null when the JSON lacks the key, so callers check it before iterating.
        /// </summary>
        [JsonProperty("measurementResults")]
        public List<MeasurementResult> measurementResults { get; set; }
    }
}
