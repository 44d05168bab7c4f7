/*
 * Two parallel double arrays x and y; their lengths are not checked.
 */
namespace Selviria.SelmeRo.SpreadTestCalculation.Public
{
    public class Lookup
    {
        public double[] x { get; set; }
        public double[] y { get; set; }
    }
}
