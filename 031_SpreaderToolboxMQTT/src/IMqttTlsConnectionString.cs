/*
 * Connection settings with TLS options: whether untrusted certificates are accepted, and the
 * SslProtocols version.
 */
using System.Security.Authentication;

namespace SpreaderToolbox.MQTT
{
    public interface IMqttTlsConnectionString : IMqttConnectionString
    {
        bool AllowUntrustedCertificates { get; }
        SslProtocols SslProtocolVersion { get; }
    }
}
