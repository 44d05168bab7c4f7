/*
 * Holds summary statistics for a spread test: EPercentile lists for angle and distance, plus a
 * nullable mean for each. The means are stored values and are not computed from the percentiles.
 */
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadTestDependencies
{
    public class SpreadTestStatistics
    {
        [JsonProperty("anglePercentiles")]
        public List<EPercentile> anglePercentiles { get; set; }

        [JsonProperty("distancePercentiles")]
        public List<EPercentile> distancePercentiles { get; set; }

        public double? angleMean { get; set; }

        public double? distanceMean { get; set; }
    }
}
