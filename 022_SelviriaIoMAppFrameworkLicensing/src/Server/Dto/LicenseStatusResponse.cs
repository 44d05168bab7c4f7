/*
 * License status as sent by the gateway, keeping the raw Unix-seconds expiry for JSON and a
 * converted DateTimeOffset for code.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Selviria.IoM.AppFramework.Licensing.Server.Dto
{
    [ExcludeFromCodeCoverage]
    internal sealed class LicenseStatusResponse
    {
        public LicenseStatusResponse(string status, long? expiresRaw = null)
        {
            Status = status;
            ExpiresRaw = expiresRaw;
            // With no expiry, Expires holds default(DateTimeOffset) rather than null; otherwise
            // the value is read as seconds, so 86400 becomes one day after the Unix epoch, in UTC.
            Expires = expiresRaw != null ? DateTimeOffset.FromUnixTimeSeconds(expiresRaw.Value) : default(DateTimeOffset);
        }

        [JsonProperty("status")]
        public string Status { get; }

        [JsonProperty("expires", NullValueHandling = NullValueHandling.Ignore)]
        public long? ExpiresRaw { get; }

        [JsonIgnore()]
        public DateTimeOffset? Expires { get; }
    }
}
