/*
 * One row of raw spread-test data: a timestamp and an angle, the load cells' distance and mass
 * readings, and optional named extra values.
 */
using System.Collections.Generic;
using Selviria.SelmeRo.CommonTypes.Public.Calculation;

namespace Selviria.SelmeRo.CommonTypes.Public.SpreadTestCalculation
{
    public class RawSpreadTestRow
    {
        public RawSpreadTestRow(double timestamp, double angle, IEnumerable<DistanceMassPair> loadCells, IEnumerable<CustomKeyValuePair<string, double>> extraValues)
        {
            this.timestamp = timestamp;
            this.angle = angle;
            this.loadCells = loadCells;
            this.extraValues = extraValues;
        }

        /// <summary>
        /// This overload leaves extraValues null rather than empty, so code reading it must check
        /// for null before enumerating.
        /// </summary>
        public RawSpreadTestRow(double timestamp, double angle, IEnumerable<DistanceMassPair> loadCells)
        {
            this.timestamp = timestamp;
            this.angle = angle;
            this.loadCells = loadCells;
        }

        public double timestamp { get; }
        public double angle { get; }
        public IEnumerable<CustomKeyValuePair<string, double>> extraValues { get; }
        public IEnumerable<DistanceMassPair> loadCells { get; }
    }
}
