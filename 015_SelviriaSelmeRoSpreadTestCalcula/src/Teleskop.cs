/*
 * Holds a threshold and two string arrays, teleGrenzstreuen and teleRandstreuen, with no
 * behaviour.
 */
namespace Selviria.SelmeRo.SpreadTestCalculation.Public
{
    public class Teleskop
    {
        public double threshold { get; set; }
        public string[] teleGrenzstreuen { get; set; }
        public string[] teleRandstreuen { get; set; }
    }
}
