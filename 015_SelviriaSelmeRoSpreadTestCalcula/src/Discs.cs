using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Selviria.SelmeRo.SpreadTestCalculation.Public
{
    /// <summary>
    /// Serialized by name through StringEnumConverter, so renaming a member changes the JSON it
    /// reads and writes.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum Discs
    {
        Ts1,
        Ts2,
        Ts3,
        Ts10,
        Ts20,
        Ts30,
        Other,
        // Discs of the border spreading tables (TsGrenzstreuen)
        VG8,
        DL12,
        DL16,
        DF2000,
        NT,
        DF2000SL,
        // Disc families the app limits the working width by (named by the machine profiles' disc types)
        COMPACT, CLASSIC, MG, M, ONE, NG
    }
}
