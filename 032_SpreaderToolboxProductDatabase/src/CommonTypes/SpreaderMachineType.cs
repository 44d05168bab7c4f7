/*
 * Names three spreader machine types as strings; ZATS and ZAV also begin the names of
 * BoundaryMachineConfigurations members.
 */
using JetBrains.Annotations;

namespace SpreaderToolbox.ProductDatabase.CommonTypes
{
    [PublicAPI]
    public static class SpreaderMachineType
    {
        public const string ZATS = "ZATS";
        public const string ZGTS = "ZGTS";
        public const string ZAV = "ZAV";
    }
}
