/*
 * The MQTT topic filter wildcards: + matches one level, and # matches all remaining levels.
 */
namespace SpreaderToolbox.MQTT
{
    public static class Wildcard
    {
        public const string SINGLE_LEVEL = "+";
        public const string MULTI_LEVEL = "#";
    }
}
