/*
 * Holds the gear and slider position of a spread volume setting, with nullable flags for whether
 * it is at maximum, at minimum and valid. The flags are stored values and are not computed here.
 */
namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor
{
    public class SpreadVolumeControl
    {
        public int?         gearPosition        { get; set; }
        public double?      sliderPosition      { get; set; }
        public bool?        isMax               { get; set; }
        public bool?        isMin               { get; set; }
        public bool?        isValid             { get; set; }
    }
}
