/*
 * The standard MQTT broker ports: 1883 for plain TCP and 8883 for TLS.
 */
namespace SpreaderToolbox.MQTT
{
    public static class DefaultPort
    {
        public const int NONSECURE = 1883;
        public const int SECURE = 8883;
    }
}
