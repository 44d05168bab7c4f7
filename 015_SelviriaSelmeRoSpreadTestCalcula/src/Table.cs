/*
 * Axis arrays x and y with a two-dimensional z grid; the sizes are not checked.
 */
namespace Selviria.SelmeRo.SpreadTestCalculation.Public
{
    public class Table
    {
        public double[] x { get; set; }
        public double[] y { get; set; }
        public double[,] z { get; set; }
    }
}
