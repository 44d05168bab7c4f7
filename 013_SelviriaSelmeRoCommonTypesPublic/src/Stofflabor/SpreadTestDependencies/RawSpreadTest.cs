/*
 * Holds one raw sample from a spread test: the angle, a timestamp stored as a double, the reading
 * of each LoadCell, and extra values. The using alias pins ExtraValue to the Common namespace even
 * though Stammdaten.Common is imported too.
 */
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten.Common;
using System.Collections.Generic;
using Newtonsoft.Json;
using ExtraValue = Selviria.SelmeRo.CommonTypes.Public.Common.ExtraValue;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadTestDependencies
{
    public class RawSpreadTest
    {
        [JsonProperty("angle")]
        public double? angle { get; set; }

        [JsonProperty("extraValues")]
        public List<ExtraValue> extraValues { get; set; }

        [JsonProperty("loadCells")]
        public List<LoadCell> loadCells { get; set; }

        [JsonProperty("timestamp")]
        public double? timestamp { get; set; }
    }
}
