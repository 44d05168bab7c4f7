/*
 * Holds TS system boundary settings: an integer drop point, disc speed and blade position, a blade
 * type string, a quantity reduction with its slider value, and user hints.
 */
using System.Collections.Generic;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies
{
    public class TsSystem
    {
        public int? dropPoint { get; set; }
        public int? discSpeed { get; set; }
        public string tsBladeType { get; set; }
        public int? tsBladePosition { get; set; }
        public double? quantityReduction { get; set; }
        public double? quantityReductionSlider { get; set; }
        public List<string> userHint { get; set; }
    }
}
