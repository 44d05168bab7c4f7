/*
 * Nullable percentile and value pair whose JSON names are fixed explicitly as "percentile" and
 * "value".
 */
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Common
{
    public class EPercentile
    {
        [JsonProperty(PropertyName = "percentile")]
        public double? percentile { get; set; }
        [JsonProperty(PropertyName = "value")]
        public double? value { get; set; }
    }
}
