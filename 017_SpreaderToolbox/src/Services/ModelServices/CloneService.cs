/*
 * Deep-copies a SpreadSetting by writing it to compact JSON with Newtonsoft and reading that text
 * back into a new instance.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SpreaderToolbox.Services.ModelServices
{
    public static class CloneService
    {
        /// <summary>
        /// Clone a SpreadSetting
        /// </summary>
        /// <param name="ms"></param>
        /// <returns></returns>
        public static SpreadSetting Clone(this SpreadSetting ms)
        {
            // The JSON round trip means the copy shares no object references with the source. Only
            // members the serializer reads and writes are carried over.
            return JObject.Parse(((JObject)JObject.FromObject(ms)).ToString(Formatting.None)).ToObject<SpreadSetting>();
        }
    }
}
