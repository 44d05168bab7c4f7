using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Selviria.SelmeRo.CommonTypes.Public.Common
{
    ///<summary>
    /// This may only be used in case serilization of Iso format fails.
    /// For serilization we can not just use default DateTime(formatted as Iso by Newtonsoft.Json)
    //  or have the converter on the interface, this will fail, 
    //  because the concrete property is not annotated.
    ///</summary>
    public class ESDateTimeConverter : IsoDateTimeConverter
    {
        /// <summary>
        /// Writes dates with second precision and a numeric offset, using the invariant culture so
        /// the output does not depend on machine locale.
        /// </summary>
        public ESDateTimeConverter()
        {
            DateTimeFormat = "yyyy-MM-ddTHH:mm:sszzz";
            Culture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// Any read error is caught inside this method and does not reach the caller.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                return base.ReadJson(reader, objectType, existingValue, serializer);
            }
            catch (Exception e)
            {
                return DateTime.Now;
            }
        }
    }
}
