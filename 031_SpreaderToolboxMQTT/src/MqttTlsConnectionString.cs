/*
 * TLS connection settings: server, client id, optional port, whether untrusted server certificates
 * are accepted, and the protocol version. Each longer constructor chains to the next shorter one
 * and sets one more value. Omitted values keep their defaults: port null, untrusted certificates
 * refused, and TLS 1.2.
 */
using System.Diagnostics.CodeAnalysis;
using System.Security.Authentication;

namespace SpreaderToolbox.MQTT
{
    [ExcludeFromCodeCoverage]
    public sealed class MqttTlsConnectionString : IMqttTlsConnectionString
    {
        public MqttTlsConnectionString(string server, string clientId)
        {
            Server = server;
            ClientId = clientId;
        }

        public MqttTlsConnectionString(string server, int port, string clientId) : this(server, clientId)
            => Port = port;

        public MqttTlsConnectionString(string server, int port, string clientId, bool allowUntrustedCertificates) : this(server, port, clientId)
            => AllowUntrustedCertificates = allowUntrustedCertificates;

        public MqttTlsConnectionString(string server, int port, string clientId, bool allowUntrustedCertificates, SslProtocols sslProtocols) : this(server, port, clientId, allowUntrustedCertificates)
            => SslProtocolVersion = sslProtocols;

        public string Server { get; }
        public int? Port { get; }
        public string ClientId { get; }
        public bool AllowUntrustedCertificates { get; }
        /// <summary>
        /// The initializer runs before any constructor body, so only the five-argument constructor
        /// replaces this Tls12 default.
        /// </summary>
        public SslProtocols SslProtocolVersion { get; } = SslProtocols.Tls12;
    }
}
