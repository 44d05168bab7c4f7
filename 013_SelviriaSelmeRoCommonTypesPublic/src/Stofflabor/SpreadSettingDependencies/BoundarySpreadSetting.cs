/*
 * Groups the boundary spreading options: a type string and one slot each for Hydro, Limiter,
 * TsSystem and BoundaryDisc settings, any of which may be null.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies
{
    public class BoundarySpreadSetting
    {
        public string type { get; set; }
        public Hydro hydro { get; set; }
        public Limiter limiter { get; set; }
        public TsSystem tsSystem { get; set; }
        public BoundaryDisc boundaryDisc { get; set; }


    }
}
