/*
 * Holds boundary settings tied to a specific Disc: drop point, disc speed, vnLong, vnShort, a
 * quantity reduction with its slider value, and user hints. vnLong and vnShort are strings here
 * but doubles in NormalSpreading and Setting.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using System.Collections.Generic;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies
{
    public class BoundaryDisc
    {
        public Disc disc { get; set; }
        public string vnLong { get; set; }
        public string vnShort { get; set; }
        public int? dropPoint { get; set; }
        public int? discSpeed { get; set; }
        public double? quantityReduction { get; set; }
        public double? quantityReductionSlider { get; set; }
        public List<string> userHint { get; set; }
    }
}
