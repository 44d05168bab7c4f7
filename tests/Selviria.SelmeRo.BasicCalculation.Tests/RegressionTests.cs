using Selviria.SelmeRo.BasicCalculation;

public class RegressionTests
{
    [Fact]
    public void MultivariateRegressionSumsWeightedInputsPerOutput()
    {
        var r = new MultivariateLinearRegression
        {
            Weights = new[] { new[] { 1.0, 2.0 }, new[] { 3.0, 4.0 } },
            Intercepts = new[] { 10.0, 20.0 },
            NumberOfInputs = 2,
            NumberOfOutputs = 2
        };
        // Weights are indexed [input][output]: output 0 is 10 + 1·1 + 2·3 = 17 and output 1 is 20
        // + 1·2 + 2·4 = 30.
        Assert.Equal(new[] { 10 + 1 + 6.0, 20 + 2 + 8.0 }, r.Transform(new[] { 1.0, 2.0 }));
    }

    [Fact]
    public void ArgMinFindsTheFirstClosestValue()
    {
        var values = new[] { 4.0, 1.0, 3.0, 1.0 };
        // The distances 2.8, 0.2, 1.8 and 0.2 tie at indices 1 and 3, and the first one wins.
        Assert.Equal(1, FindTools.ArgMinFunc(values, v => Math.Abs(v - 1.2)));
        // 3.0 is closest, at 0.1, so index 2 is returned.
        Assert.Equal(2, FindTools.ArgMinFunc(values, v => Math.Abs(v - 2.9)));
    }

    [Fact]
    public void LeastSquaresSolvesForX()
    {
        // (2 − 1) / 0.5 = 2.
        Assert.Equal(2, new LeastSquares(0.5, 1).SolveForX(2));
    }
}
