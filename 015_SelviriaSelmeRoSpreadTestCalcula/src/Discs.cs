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
        Other
    }
}
