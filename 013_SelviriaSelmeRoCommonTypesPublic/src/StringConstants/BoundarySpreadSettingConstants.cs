/*
 * String keys for boundary spread settings: three spreading type values followed by four further
 * keys. The third type's value "grenzgrabenstreuen" differs from its member name
 * TypeGrabenStreuen.
 */
namespace Selviria.SelmeRo.CommonTypes.Public.StringConstants
{
    public static class BoundarySpreadSettingConstants
    {          
        public const string TypeRandStreuen = "randstreuen";
        public const string TypeGrenzStreuen = "grenzstreuen";
        public const string TypeGrabenStreuen = "grenzgrabenstreuen";

        public const string Limiter = "limiter";
        public const string Hydro = "hydro";
        public const string Tq= "tq";
        public const string Ts = "ts";
    }
}
