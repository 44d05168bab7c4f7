/*
 * Holds one shared name constant, whose value is "MQTT".
 */
namespace SpreaderToolbox.MQTT.Messages
{
    public static class JsonPayload
    {
        public const string JSON_NAME = "MQTT";
    }
}
