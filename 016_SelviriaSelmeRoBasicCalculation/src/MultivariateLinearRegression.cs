using System.Linq;

namespace Selviria.SelmeRo.BasicCalculation
{
    /// <summary>
    /// output[j] = Intercepts[j] + sum over i of input[i] * Weights[i][j]
    /// </summary>
    public class MultivariateLinearRegression
    {
        public double[][] Weights { get; set; }
        public double[] Intercepts { get; set; }
        public int NumberOfInputs { get; set; }
        public int NumberOfOutputs { get; set; }

        public double[] Transform(double[] input)
        {
            return Enumerable.Range(0, NumberOfOutputs)
                .Select(j => Intercepts[j] + Enumerable.Range(0, NumberOfInputs).Sum(i => input[i] * Weights[i][j]))
                .ToArray();
        }
    }
}
