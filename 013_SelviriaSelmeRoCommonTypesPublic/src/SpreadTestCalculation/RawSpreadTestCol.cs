/*
 * One column of raw spread-test data: a distance with its load cell angle and mass readings,
 * stored as given.
 */
using System.Collections.Generic;

namespace Selviria.SelmeRo.CommonTypes.Public.SpreadTestCalculation
{
    public class RawSpreadTestCol
    {
        public RawSpreadTestCol(double distance, IEnumerable<AngleMassPair> loadCells)
        {
            this.distance = distance;
            this.loadCells = loadCells;
        }

        public double distance { get; }
        public IEnumerable<AngleMassPair> loadCells { get; }
    }
}
