/*
 * Seven lowercase origin strings for mobile test kit entries. Being consts, any change to a value
 * also requires rebuilding the code that uses it.
 */
namespace Selviria.SelmeRo.CommonTypes.Public.Toolbox.Constants
{
    public static class MobileTestKitOrigins
    {
        public const string EASY_CHECK = "easycheck";
        public const string TRICHTER = "trichter";
        public const string SETTING = "setting";
        public const string ABDREHPROBE = "abdrehprobe";
        public const string EASY_MIX = "easymix";
        public const string ARGUS_XT = "argusxt";
        public const string ANOMALY = "anomaly";
    }
}
