/*
 * Supplies the client id, secret and redirect URI that the authentication framework needs. The
 * constructor is private, so configurations come only from Staging or Production. Each read of
 * those properties builds a new instance, and every instance shares one fixed redirect URI.
 */
using System.Collections.Immutable;
using Selviria.IoM.AppFramework.Authentication.Configuration;

namespace SpreaderToolbox.Configurations
{
    public class AuthenticationClientConfiguration : IClientConfiguration
    {
        public string ClientId { get; }
        public string ClientSecret { get; }


        public string Redirect => "de.selviria.iom.myspreader://redirect";

        private AuthenticationClientConfiguration(string clientId, string clientSecret)
        {
            ClientId = clientId;
            ClientSecret = clientSecret;
        }

        public static IClientConfiguration Staging
            => new AuthenticationClientConfiguration(
                clientId: "YOUR_STAGING_CLIENT_ID",
                clientSecret: "YOUR_STAGING_CLIENT_SECRET");

        public static IClientConfiguration Production
            => new AuthenticationClientConfiguration(
                clientId: "YOUR_PRODUCTION_CLIENT_ID",
                clientSecret: "YOUR_PRODUCTION_CLIENT_SECRET");
    }
}
