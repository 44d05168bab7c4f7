using System.Collections.Generic;
using Newtonsoft.Json;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;

namespace Selviria.SelmeRo.CommonTypes.Public.Toolbox.Sync
{
    /// <summary>
    /// What a QR data-sheet key unlocks: the customer's fertilisers and the spread settings to create.
    /// </summary>
    public class KeySyncPackage
    {
        [JsonProperty("customAppFilterElements")]
        public List<AppFilterElement> CustomAppFilterElements { get; set; }

        [JsonProperty("objectToCreate")]
        public List<SpreadSetting> ObjectToCreate { get; set; }
    }
}
