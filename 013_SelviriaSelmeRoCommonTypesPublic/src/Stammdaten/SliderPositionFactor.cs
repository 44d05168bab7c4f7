/*
 * Holds a factor and a value for a machine type; unlike most records here both numbers are
 * non-nullable, so missing data reads as 0.
 */
namespace Selviria.SelmeRo.CommonTypes.Public.Stammdaten
{
    public class SliderPositionFactor
    {
        public string id { get; set; }
        public string machineType { get; set; }
        public double factor { get; set; }
        public double value { get; set; }
    }
}
