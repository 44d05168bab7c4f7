/*
 * Spread-test model contract. It exposes a sequence of coordinate and angle-mass pairs, settable
 * statistics, a gram sum, a two-dimensional data array and a spread coordinate. It also has a
 * PerformCalculation step.
 */
using System.Collections.Generic;
using Selviria.SelmeRo.CommonTypes.Public.Calculation;

namespace Selviria.SelmeRo.CommonTypes.Public.SpreadTestCalculation
{
    public interface ISpreadTestModel
    {
        IEnumerable<KeyValuePair<Coordinate, AngleMassPair>> SpreadTest3D { get; }
        ThreeDStatistic SpreadTestStatistics { get; set; }
        double SumGramm { get; set; }
        double[,] ThreeDData { get; set; }
        Coordinate SpreadCoordinate { get; set; }

        void PerformCalculation();
    }
}
