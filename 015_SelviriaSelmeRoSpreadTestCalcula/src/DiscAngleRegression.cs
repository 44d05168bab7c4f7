/*
 * Supplies four fixed angle curves of disc speed, one for each of Ts1, Ts2, Ts3 and Ts20, built
 * with PolynomialRegression(2) as an intercept plus two weights. DiscAngleCalculations and
 * SkThrowingAngleCalculation use them. Each property is expression-bodied, so every read allocates
 * a fresh PolynomialRegression, and a caller that keeps one holds its own instance.
 */
using Selviria.SelmeRo.BasicCalculation.Public;

namespace Selviria.SelmeRo.SpreadTestCalculation.Public
{
    public static class DiscAngleRegression
    {
        /// <summary>
        /// Every caller shown also uses this curve for Ts10.
        /// </summary>
        public static PolynomialRegression ts1PolynomialRegression => 
            new PolynomialRegression(2)
            {
                Intercept = -141.86511367065876,
                Weights = new[] {1.6307535155897093E-05, -0.04131998955956774},
                NumberOfInputs = 0,
                NumberOfOutputs = 1
            };

        public static PolynomialRegression ts2PolynomialRegression => 
            new PolynomialRegression(2)
            {
                Intercept = -129.96516019683366,
                Weights = new[] {2.3946934251060636E-05, -0.05946947140481868},
                NumberOfInputs = 0,
                NumberOfOutputs = 1
            };

        /// <summary>
        /// Every caller shown also uses this curve for Ts30.
        /// </summary>
        public static PolynomialRegression ts3PolynomialRegression => 
            new PolynomialRegression(2)
            {
                Intercept = -132.61360630224647,
                Weights = new[] {3.2876081100240356E-05, -0.07095384942577518},
                NumberOfInputs = 0,
                NumberOfOutputs = 1
            };

        public static PolynomialRegression ts20PolynomialRegression => 
            new PolynomialRegression(2)
            {
                Intercept = -112.83835540702792,
                Weights = new[] {6.719255507005444E-05, -0.12510276091411845},
                NumberOfInputs = 0,
                NumberOfOutputs = 1
            };
    }
}
