/*
 * Read-only load cell reading holding distance, angle, time and mass as given. The constructor
 * takes them in that order: distance, angle, time, mass.
 */
using Selviria.SelmeRo.CommonTypes.Public.Calculation;

namespace Selviria.SelmeRo.CommonTypes.Public.SpreadTestCalculation
{
    public class LoadCellValue
    {
        public double angle { get; }
        public double time { get; }

        public LoadCellValue(double distance, double angle, double time, double mass)
        {
            this.distance = distance;
            this.angle = angle;
            this.time = time;
            this.mass = mass;
        }

        public double distance { get; }
        public double mass { get; }
    }
}
