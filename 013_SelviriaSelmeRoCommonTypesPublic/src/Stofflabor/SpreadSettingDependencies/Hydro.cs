/*
 * Holds hydro boundary settings: an integer disc speed, a quantity reduction with its slider
 * value, and a list of user hint strings.
 */
using System.Collections.Generic;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies
{
    public class Hydro
    {
        public int? discSpeed { get; set; }
        public double? quantityReduction { get; set; }
        public double? quantityReductionSlider { get; set; }
        public List<string> userHint { get; set; }
    }
}
