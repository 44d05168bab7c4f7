/*
 * Read-only record of one working-width entry: awwOrigin, aww, the working width and its vk value,
 * each passed straight through the constructor.
 */
namespace Selviria.SelmeRo.CommonTypes.Public.SpreadTestCalculation
{
    public class NoseValue
    {
        public NoseValue(double awwOrigin, double aww, double workWidth, double vk)
        {
            this.awwOrigin = awwOrigin;
            this.aww = aww;
            this.workWidth = workWidth;
            this.vk = vk;
        }

        public double awwOrigin { get; }
        public double aww { get; }
        public double workWidth { get; }
        public double vk { get; }
    }
}
