/*
 * Holds three fixed broker endpoint presets and picks one from a name given as text by comparing
 * it, ignoring case, to the preset property names.
 */
using System;

namespace SpreaderToolbox.MQTT
{
    public sealed class EndpointConfiguration
    {
        public static EndpointConfiguration Development { get; } = new EndpointConfiguration("broker-dev.example", port: 8883);
        public static EndpointConfiguration Staging { get; } = new EndpointConfiguration("broker-stage.example", port: 8883);
        public static EndpointConfiguration Production { get; } = new EndpointConfiguration("broker.example", port: 8883);

        /// <summary>
        /// "production", "PRODUCTION" and "Production" all return the same shared Production
        /// instance. Any other name, including null, reaches the ArgumentException.
        /// </summary>
        public static EndpointConfiguration WithName(string name)
        {
            if (string.Equals(name, nameof(Development), StringComparison.OrdinalIgnoreCase))
            {
                return Development;
            }
            else if (string.Equals(name, nameof(Staging), StringComparison.OrdinalIgnoreCase))
            {
                return Staging;
            }
            else if (string.Equals(name, nameof(Production), StringComparison.OrdinalIgnoreCase))
            {
                return Production;
            }
            else throw new ArgumentException($"Can't find an endpoint configuration for unknown name {name}", nameof(name));
        }

        /// <summary>
        /// Server and port are stored exactly as given, with no validation.
        /// </summary>
        public EndpointConfiguration(string server, int port)
        {
            Server = server;
            Port = port;
        }

        public string Server { get; }
        public int Port { get; }
    }
}
