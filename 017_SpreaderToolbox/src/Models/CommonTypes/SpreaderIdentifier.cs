/*
 * String constants for spreader variants, each equal to its own name; because they are const,
 * callers compile the values in and must be rebuilt after a change.
 */
namespace SpreaderToolbox.Models.CommonTypes
{
    public static class SpreaderIdentifier
    {
        public const string ZATS = "ZATS";
        public const string ZGTS = "ZGTS";
        public const string ZAV = "ZAV";
        public const string ZAM = "ZAM";
        public const string ZGBP = "ZGBP";
        public const string ZGBD = "ZGBD";
        public const string ZGB = "ZGB";
        public const string ZAMU = "ZAMU";
        public const string ZGBU = "ZGBU";
        public const string ZAX = "ZAX";
        public const string ZGTX = "ZGTX";
    }
}
