using System;
using Selviria.IoM.AppFramework.Authentication.Configuration;
using Selviria.IoM.AppFramework.Licensing.Configuration;

namespace SpreaderToolbox.Configurations
{
    /// <summary>
    /// The servers of the LOCAL environment: all on this machine (loopback), one port per server.
    /// </summary>
    public static class LocalEndpoints
    {
        public const string Api = "http://localhost:5080/";

        private const string SignIn = "http://localhost:5081/";

        private const string LicenceGateway = "http://localhost:5082/";

        public const string MqttServer = "localhost";

        /// <summary>
        /// MQTT over TLS, as in the other environments.
        /// </summary>
        public const int MqttPort = 8883;

        public static AuthenticationEndpointConfiguration Authentication { get; } = new(
            new Uri(SignIn + "cas/oauth2.0/authorize"),
            new Uri(SignIn + "cas/oauth2.0/accessToken"),
            new Uri(SignIn + "cas/oauth2.0/profile"),
            new Uri(SignIn + "myaccount/registration"),
            new Uri(SignIn + "base/account-recovery/request.jsf"),
            new Uri(SignIn + "myaccount/startseite/user"));

        public static ILicensingEndpointConfiguration Licensing { get; } =
            new LicensingGatewayEndpointConfiguration(new Uri(LicenceGateway), new Uri(LicenceGateway + "account/"));
    }
}
