/*
 * Plain, non-TLS connection settings: server, client id and an optional port that stays null with
 * the two-argument constructor. The service builds options with TLS turned off for this type.
 */
using System.Diagnostics.CodeAnalysis;
using System.Security.Authentication;

namespace SpreaderToolbox.MQTT
{
    [ExcludeFromCodeCoverage]
    public sealed class MqttConnectionString : IMqttConnectionString
    {
        public MqttConnectionString(string server, string clientId)
        {
            Server = server;
            ClientId = clientId;
        }

        public MqttConnectionString(string server, int port, string clientId) : this(server, clientId)
        {
            Port = port;
        }

        public string Server { get; }
        public int? Port { get; }
        public string ClientId { get; }
    }
}
