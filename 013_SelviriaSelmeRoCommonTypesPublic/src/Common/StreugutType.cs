/*
 * Members have explicit numeric values 0 to 2, so stored numbers stay stable if the members are
 * reordered.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Selviria.SelmeRo.CommonTypes.Public.Common
{
    public enum StreugutType
    {
        Duenger = 0,
        SonderFein = 1,
        SonderGrob = 2
    }
}
