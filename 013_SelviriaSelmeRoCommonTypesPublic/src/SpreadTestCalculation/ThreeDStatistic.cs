/*
 * Read-only statistics of a three-dimensional spread test: a dictionary keyed by double and a
 * mean, once for distance and once for angle. The dictionaries are kept by reference, so later
 * changes made by their creator show up here.
 */
using System.Collections.Generic;

namespace Selviria.SelmeRo.CommonTypes.Public.SpreadTestCalculation
{
    public class ThreeDStatistic
    {
        public ThreeDStatistic(IDictionary<double, double> distancePercentiles, double distanceMean,
                               IDictionary<double, double> anglePercentiles, double angleMean)
        {
            this.distancePercentiles = distancePercentiles;
            this.distanceMean = distanceMean;
            this.anglePercentiles = anglePercentiles;
            this.angleMean = angleMean;
        }

        public IDictionary<double, double> distancePercentiles { get; }
        public double distanceMean { get; }
        public IDictionary<double, double> anglePercentiles { get; }
        public double angleMean { get; }
    }
}
