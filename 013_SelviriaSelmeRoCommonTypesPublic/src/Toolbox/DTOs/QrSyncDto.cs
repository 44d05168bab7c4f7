using System.Collections.Generic;
using Newtonsoft.Json;
using Selviria.SelmeRo.CommonTypes.Public.Common.ShareKeyData;

namespace Selviria.SelmeRo.CommonTypes.Public.Toolbox.DTOs
{
    /// <summary>
    /// Request for the data behind a scanned QR data sheet: the key read from the code and the
    /// countries the user filters by.
    /// </summary>
    public class QrSyncDto
    {
        [JsonProperty("keyInfo")]
        public KeyInfo KeyInfo { get; set; }

        [JsonProperty("countries")]
        public List<string> Countries { get; set; }
    }
}
