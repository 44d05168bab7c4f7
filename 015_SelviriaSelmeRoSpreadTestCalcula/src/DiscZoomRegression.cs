/*
 * Holds eight fixed curves of disc speed that scale throwing widths: a plain one and one with the
 * 95 suffix for each of Ts1, Ts2, Ts3 and Ts20. Each is built with PolynomialRegression(2) from an
 * intercept and two weights. Every property is expression-bodied, so each read constructs a new
 * object, and a caller that changes the returned object does not affect later reads. The plain
 * curves feed DiscZoomCalculations and SkThrowingWidthCalculation.ToDisc and ToSk. The 95 curves
 * feed only ToDisc95 and ToSk95.
 */
using Selviria.SelmeRo.BasicCalculation.Public;

namespace Selviria.SelmeRo.SpreadTestCalculation.Public
{
    public static class DiscZoomRegression
    {
        /// <summary>
        /// Every caller shown also uses this curve for Ts10.
        /// </summary>
        public static PolynomialRegression ts1Regression => 
            new PolynomialRegression(2)
            {
                Intercept = -0.04665957716436461,
                Weights = new[] {-2.3104927838310447E-07, 0.001284006524043259},
                NumberOfInputs = 0,
                NumberOfOutputs = 1,
            }; 

        public static PolynomialRegression ts2Regression => 
            new PolynomialRegression(2)
            {
                Intercept = 0.15493293313084622,
                Weights = new[] {-1.1913121928253796E-07, 0.0012194883355205138},
                NumberOfInputs = 0,
                NumberOfOutputs = 1,
            };

        /// <summary>
        /// Every caller shown also uses this curve for Ts30.
        /// </summary>
        public static PolynomialRegression ts3Regression => 
            new PolynomialRegression(2)
            {
                Intercept = -0.016301800170610756,
                Weights = new[] {-7.741029363918016E-07, 0.0021583831053712645},
                NumberOfInputs = 0,
                NumberOfOutputs = 1,
            };

        public static PolynomialRegression ts20Regression => 
            new PolynomialRegression(2)
            {
                Intercept = -0.20677737698931814,
                Weights = new[] {-7.203694087619744E-07, 0.0020690742495488015},
                NumberOfInputs = 0,
                NumberOfOutputs = 1,
            };

        /// <summary>
        /// The 95 variants are reached only through SkThrowingWidthCalculation.ToDisc95 and ToSk95,
        /// where Ts10 and Ts30 also map onto the Ts1 and Ts3 entries.
        /// </summary>
        public static PolynomialRegression ts1Regression95 => 
            new PolynomialRegression(2)
            {
                Intercept = -0.2269377765097525,
                Weights = new[]{-5.692151969748958E-07,0.0018204910344716914},
                NumberOfInputs = 0,
                NumberOfOutputs = 1,
            };
        
        public static PolynomialRegression ts2Regression95 => 
            new PolynomialRegression(2)
            {
                Intercept = -0.06598168038106061,
                Weights = new[] {-4.6122882169559417E-07, 0.001695769553115072},
                NumberOfInputs = 0,
                NumberOfOutputs = 1,
            };
        
        public static PolynomialRegression ts3Regression95 => 
            new PolynomialRegression(2)
            {
                Intercept = 0.07688248139856221,
                Weights = new[] {-8.88560743773235E-07, 0.0021140219597372595},
                NumberOfInputs = 0,
                NumberOfOutputs = 1,
            };

        public static PolynomialRegression ts20Regression95 => 
            new PolynomialRegression(2)
            {
                Intercept = 0.11821970504647453,
                Weights = new[] {-1.0811539230789046E-07, 0.0011292649065326498},
                NumberOfInputs = 0,
                NumberOfOutputs = 1,
            };

    }
}
