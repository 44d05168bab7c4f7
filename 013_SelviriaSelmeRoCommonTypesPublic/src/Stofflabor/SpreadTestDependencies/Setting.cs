/*
 * Holds one machine setting in a spread test: the amount and desired quantity, the Disc, disc
 * speed and drop point, position, vnLong and vnShort, slider position and quantity factor, Argus
 * state, and an optional BoundarySpreadSetting.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies;
using Newtonsoft.Json;
using BoundarySpreadSetting = Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies.BoundarySpreadSetting;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadTestDependencies
{
    public class Setting
    {
        [JsonProperty("amount")]
        public double? amount { get; set; }
        [JsonProperty("desiredQuantity")]
        public double? desiredQuantity { get; set; }
        [JsonProperty("disc")]
        public Disc disc { get; set; }
        /// <summary>
        /// discSpeed and dropPoint are doubles here while NormalSpreading, TsSystem and
        /// BoundaryDisc use int?. Copying these values into those fields needs an explicit cast and
        /// drops fractions.
        /// </summary>
        [JsonProperty("discSpeed")]
        public double? discSpeed { get; set; }
        [JsonProperty("dropPoint")]
        public double? dropPoint { get; set; }
        [JsonProperty("position")]
        public string position { get; set; }
        [JsonProperty("vnLong")]
        public double? vnLong { get; set; }
        [JsonProperty("vnShort")]
        public double? vnShort { get; set; }
        public double? sliderPosition { get; set; }
        public double? quantityFactor { get; set; }
        public bool? argusActive { get; set; }
        public double? argusValue { get; set; }
        /// <summary>
        /// argusXtActice has no JsonProperty, so its JSON name is taken from this spelling.
        /// </summary>
        public bool? argusXtActice { get; set; }
        public BoundarySpreadSetting boundarySpreadSetting { get; set; }
    }
}
