/*
 * Pairs a value with a weighting that defaults to 1 when the constructor omits it. Both setters
 * are private.
 */
namespace Selviria.SelmeRo.CommonTypes.Public.Calculation
{
    public class ValueWeightingPair
    {
        public ValueWeightingPair(double value, double weighting = 1)
        {
            this.value = value;
            this.weighting = weighting;
        }

        public double value { get; private set; }
        public double weighting { get; private set; }
    }
}
