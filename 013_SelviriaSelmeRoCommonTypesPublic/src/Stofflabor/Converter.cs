using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor
{
    /// <summary>
    /// Shared JSON settings for reading lab records: $-metadata is ignored and dates without an
    /// offset are taken as UTC.
    /// </summary>
    internal static class Converter
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Converters = { new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal } }
        };
    }
}
