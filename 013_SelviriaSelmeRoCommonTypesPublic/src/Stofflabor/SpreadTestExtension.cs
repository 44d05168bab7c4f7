/*
 * Holds the bulky per-test data of a spread test in the "spreadTestExtension" collection: raw
 * samples, 1d and 2d distribution points and unused load cells. Its collection id is spreadTestId,
 * the same property SpreadTest uses, so both documents can carry the same number and are told
 * apart by collection.
 */
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadTestDependencies;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor
{
    public class SpreadTestExtension: GeneralHeader
    {
        public int? spreadTestId { get; set; }

        [JsonProperty("rawSpreadTest")]
        public List<RawSpreadTest> rawSpreadTest { get; set; }

        [JsonProperty("spreadTest1d")]
        public List<XPosMassPair> spreadTest1d { get; set; }

        [JsonProperty("spreadTest2d")]
        public List<SpreadTest2d> spreadTest2d { get; set; }

        [JsonProperty("unusedLoadCells")]
        public List<UnusedLoadCell> unusedLoadCells { get; set; }

        public override string collection
        {
            get
            {
                return "spreadTestExtension";
            }
        }

        /// <summary>
        /// Returns null until spreadTestId is set.
        /// </summary>
        public override int? collectionId
        {
            get
            {
                return spreadTestId;
            }
        }
    }
}
