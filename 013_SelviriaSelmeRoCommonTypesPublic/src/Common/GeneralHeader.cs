using System;
using Selviria.SelmeRo.CommonTypes.Public.Common.Easymix;
using Selviria.SelmeRo.CommonTypes.Public.Common.Interfaces;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Common
{
    /// <summary>
    /// Adds soft delete and lock dates to the common header; every date is read through the
    /// tolerant converter.
    /// </summary>
    public abstract class GeneralHeader : GlobalHeader1
    {
        /// <summary>
        /// Marker for soft delete process, which means that database document was removed,
        /// but we have kept a version of it.
        /// <example>
        /// 2019-02-02T00:00:00.000Z
        /// </example>
        /// </summary>
        [JsonConverter(typeof(ESDateTimeConverter))]
        [JsonProperty(PropertyName = "deletedAt")]
        public DateTime? deletedAt { get; set; }

        /// <summary>
        /// Restricts altering of material test. User should create an copy.
        /// <example>
        /// 2019-02-02T00:00:00.000Z
        /// </example>
        /// </summary>
        [JsonConverter(typeof(ESDateTimeConverter))]
        [JsonProperty(PropertyName = "lockedAt")]
        public DateTime? lockedAt { get; set; }

        /// <summary>
        /// Flag that indicates if a document is deleted from the database or not,
        /// used only in API
        /// <example>
        /// True
        /// </example>
        /// </summary>
        public bool? deleted { get; set; }
    }
}
