/*
 * Predicts a throwing width from a reference throwing angle, diameter, bulk density and flow rate
 * using a fixed multivariate linear regression. The constructor parses the embedded JSON once per
 * instance and builds the model, and CalcThrowingWidth then evaluates it.
 */
using System.Linq;
using Selviria.SelmeRo.BasicCalculation;
using Newtonsoft.Json.Linq;

namespace Selviria.SelmeRo.SpreadTestCalculation.Public
{
    public class ThrowingWidthCalculation
    {
        private readonly MultivariateLinearRegression _wwRegression;

        /// <summary>
        /// Only Weights, Intercepts, NumberOfInputs and NumberOfOutputs are read, and the other
        /// keys are ignored. Weights has four rows of two, matching four inputs and two outputs.
        /// </summary>
        private const string JsonRegression =
            "{\"Coefficients\":[[1.1152623273786431,-0.17716241687880424],[-1.6197384562666062,1.8360176864252988],[14.909913625909418,4.7802713900034526],[-2.2248835430637661,0.31080842886061077]],\"Weights\":[[1.1152623273786431,-0.17716241687880424],[-1.6197384562666062,1.8360176864252988],[14.909913625909418,4.7802713900034526],[-2.2248835430637661,0.31080842886061077]],\"Intercepts\":[-180.63234180258039,27.478192772454378],\"NumberOfParameters\":10,\"Inputs\":4,\"Outputs\":2,\"NumberOfInputs\":4,\"NumberOfOutputs\":2}";
        
        public ThrowingWidthCalculation()
        {
            var parsedRegression = JObject.Parse(JsonRegression);

            var weights = parsedRegression["Weights"].Select(x => x
                .Select(y =>
                    y.ToObject<double>()).ToArray()).ToArray();
            var intercepts = parsedRegression["Intercepts"]
                .Select(x =>
                    x.ToObject<double>()).ToArray();

            _wwRegression = new MultivariateLinearRegression()
            {
                Weights = weights,
                Intercepts = intercepts,
                NumberOfInputs = parsedRegression["NumberOfInputs"].ToObject<int>(),
                NumberOfOutputs = parsedRegression["NumberOfOutputs"].ToObject<int>()
            };
        }

        public double CalcThrowingWidth(double throwingAngleSk, double diameter, double bulkDensity, double flowRate)
        {
            // The input order must match the weight rows. Only the second output (index 1) is
            // returned, and a null result gives 0.
            var arrResult = _wwRegression.Transform(new[] {throwingAngleSk, diameter, bulkDensity, flowRate});
            return arrResult?[1] ?? 0;
        }
    }
}
