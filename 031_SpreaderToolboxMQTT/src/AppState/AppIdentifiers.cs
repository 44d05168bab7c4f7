/*
 * App identifier constants; the alive-status service matches identifiers ignoring case.
 */
namespace SpreaderToolbox.MQTT.AppState
{
    public static class AppIdentifiers
    {
        public const string MY_SPREADER = "mySpreader";
        public const string ARGUS_XT_SFU = "ArgusXT";
    }
}
