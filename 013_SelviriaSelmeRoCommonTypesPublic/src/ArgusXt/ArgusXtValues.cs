using Newtonsoft.Json;
using System;

namespace Selviria.SelmeRo.CommonTypes.Public.ArgusXt
{
    /// <summary>
    /// Represents parameter used to configure a ArgusXt
    /// </summary>
    public class ArgusXtValues
    {
        /// <summary>
        /// Stored as "_id"; id and diaryId default to empty strings, not null.
        /// </summary>
        [JsonProperty("_id")]
        public string id { get; set; } = String.Empty;

        /// <summary>
        /// Contains mobile toolkit diary
        /// </summary>
        public string diaryId { get; set; } = String.Empty;
        /// <summary>
        /// Contains the setting for the ideal working speed
        /// </summary>
        public int discSpeed { get; set; }
        /// <summary>
        /// Contains setting for the ideal dropping point given on the equipment
        /// </summary>
        public int dropPoint { get; set; }
        /// <summary>
        /// Contains setting for the ideal tilt angle of the beam given on the equipment
        /// </summary>
        public double argusAngle { get; set; }
        /// <summary>
        /// Contains timestamp of measuring
        /// </summary>
        public DateTimeOffset createdAt { get; set; }
    }
}
