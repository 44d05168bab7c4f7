using Newtonsoft.Json;

namespace Selviria.IoM.AppFramework.Authentication.OAuth2.Models.Dtos
{
    /// <summary>
    /// Token endpoint response, bound through the constructor from the standard OAuth2 field names.
    /// </summary>
    public class AccessTokenExchange
    {
        public AccessTokenExchange(string accessToken, string refreshToken, int expiresInSeconds)
        {
            AccessToken = accessToken;
            RefreshToken = refreshToken;
            // Relative to when the response was received; callers must add it to a clock time to
            // get an absolute expiry.
            ExpiresInSeconds = expiresInSeconds;
        }

        /// <summary>
        /// The access token issued by the authorization server.
        /// </summary>
        [JsonProperty("access_token")]
        public string AccessToken { get; }

        /// <summary>
        /// The refresh token, which can be used to obtain new
        /// access tokens using the same authorization grant.
        /// </summary>
        [JsonProperty("refresh_token")]
        public string RefreshToken { get; }

        /// <summary>
        /// Expire time in seconds when access token expires.
        /// </summary>
        [JsonProperty("expires_in")]
        public int ExpiresInSeconds { get; }
    }
}
