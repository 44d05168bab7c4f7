/*
 * Maps the JSON "access_token" field onto AccessToken when deserializing.
 */
using Newtonsoft.Json;

namespace SpreaderToolbox.QR.Models
{
    public class Token
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
    }
}
