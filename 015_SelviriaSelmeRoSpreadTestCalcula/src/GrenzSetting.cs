/*
 * Plain data holder pairing a string teleskop value with three doubles: its position,
 * mengenreduzierung and drehzahl.
 */
namespace Selviria.SelmeRo.SpreadTestCalculation.Public
{
    public class GrenzSetting
    {
        public string teleskop { get; set; }
        public double positionTeleskop { get; set; }
        public double mengenreduzierung { get; set; }
        public double drehzahl { get; set; }
    }
}
