/*
 * Describes one spread test result used by spread settings: disc usage and spread manner strings,
 * 1d and 2d distribution points, a coefficient of variation distribution with its type, a lateral
 * distribution with its type, and a coordinate.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadTestDependencies;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies
{
    public class SpreadTestItem
    {
        public string discUsage { get; set; }
        public string spreadManner { get; set; }
        public List<XPosMassPair> spreadTest1d { get; set; }
        public List<SpreadTest2d> spreadTest2d { get; set; }
        /// <summary>
        /// Only the two coefficient fields carry JsonProperty; the other properties bind by their
        /// property names.
        /// </summary>
        [JsonProperty("coefficientOfVariationDistribution")]
        public List<CoefficientOfVariationDistribution> coefficientOfVariationDistribution { get; set; }
        [JsonProperty("coefficientOfVariationDistributionType")]
        public string coefficientOfVariationDistributionType { get; set; }
        public List<XPosMassPair> lateralDistribution { get; set; }
        public string lateralDistributionType { get; set; }
        public SpreadCoordinate spreadCoordinate { get; set; }
    }

    /// <summary>
    /// x and y are non-nullable doubles, so a coordinate missing from the JSON reads as 0, 0.
    /// </summary>
    public class SpreadCoordinate
    {
        public double x { get; set; }
        public double y { get; set; }
    }
}
