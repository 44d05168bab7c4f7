/*
 * Broker address and client id; Port may be null, and DefaultPort holds the standard values.
 */
namespace SpreaderToolbox.MQTT
{
    public interface IMqttConnectionString
    {
        string Server { get; }
        int? Port { get; }
        string ClientId { get; }
    }
}
