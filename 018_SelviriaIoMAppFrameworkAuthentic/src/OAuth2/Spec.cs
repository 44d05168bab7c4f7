/*
 * Holds standard OAuth2 parameter names and values as constants, so requests and responses use
 * exact spellings.
 */
namespace Selviria.IoM.AppFramework.Authentication.OAuth2
{
    internal static class Spec
    {
        public const string CLIENT_ID = "client_id";

        public const string CLIENT_SECRET = "client_secret";

        public const string GRANT_TYPE = "grant_type";

        public const string RESPONSE_TYPE = "response_type";

        public const string REDIRECT_URI = "redirect_uri";

        /// <summary>
        /// In OAuth2 this string is both the password grant_type value and the password field name.
        /// </summary>
        public const string PASSWORD = "password";

        public const string USERNAME = "username";

        internal static class Pkce
        {
            public const string CHALLENGE = "code_challenge";

            public const string CHALLENGE_METHOD = "code_challenge_method";

            public const string VERIFIER = "code_verifier";

            /// <summary>
            /// S256 means the challenge is the Base64url SHA-256 hash of the verifier.
            /// </summary>
            public const string METHOD_SHA256 = "S256";
        }

        internal static class TokenType
        {
            /// <summary>
            /// "code" is the response_type value; "authorization_code" is the grant_type for
            /// redeeming it.
            /// </summary>
            public const string LOGIN_CODE = "code";

            public const string AUTHORIZATION_CODE = "authorization_code";

            public const string ACCESS_TOKEN = "access_token";

            public const string REFRESH_TOKEN = "refresh_token";
        }
    }
}
