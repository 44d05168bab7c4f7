using Selviria.SelmeRo.BasicCalculation.Public;

public class StatisticTests
{
    private static readonly (double v, double w)[] Records = { (1, 1), (2, 1), (3, 2) };

    [Fact]
    public void WeightedAverageAndEmptyInput()
    {
        // (1·1 + 2·1 + 3·2) / (1 + 1 + 2) = 9 / 4 = 2.25. The last argument is the number of
        // decimal places compared.
        Assert.Equal(2.25, Records.WeightedAverage(r => r.v, r => r.w), 10);
        // Empty input gives NaN, not zero.
        Assert.True(double.IsNaN(Array.Empty<(double v, double w)>().WeightedAverage(r => r.v, r => r.w)));
    }

    [Fact]
    public void PercentileInterpolatesTheCumulativeWeights()
    {
        var p = Records.Percentile(r => r.v, r => r.w, new[] { 0.5, 1.0 });
        // cumulative points (1.5, 1), (2.5, 2), (3, 4): half of 4 is 2 -> 2.5, all of it -> 3
        Assert.Equal(2.5, p[0.5], 10);
        Assert.Equal(3, p[1.0], 10);
        // With a single value, every fraction returns that value.
        Assert.Equal(7, new[] { 7.0 }.Percentile(v => v, v => 1, new[] { 0.3 })[0.3]);
    }

    [Fact]
    public void VarianceHonoursDdof()
    {
        var values = new[] { 1.0, 2, 3, 4 };
        // The mean is 2.5 and the squared deviations sum to 5, so 5 / 4 = 1.25, and with ddof 1 it
        // is 5 / 3.
        Assert.Equal(1.25, values.Variance(v => v), 10);
        Assert.Equal(5.0 / 3, values.Variance(v => v, 1), 10);
        // One value with ddof 1 leaves n − ddof = 0, which gives NaN.
        Assert.True(double.IsNaN(new[] { 1.0 }.Variance(v => v, 1)));
    }

    [Fact]
    public void Interpolate1DIsLinearInsideAndNaNOutside()
    {
        // The points are given out of x order.
        var points = new[] { (x: 10.0, y: 1.0), (x: 0.0, y: 0.0) };
        // 2.5 lies a quarter of the way from x 0 to 10, so y is 0.25. x 10 is inside the range and
        // 11 is not.
        Assert.Equal(0.25, points.Interpolate1D(p => p.x, p => p.y, 2.5), 10);
        Assert.Equal(1, points.Interpolate1D(p => p.x, p => p.y, 10));
        Assert.True(double.IsNaN(points.Interpolate1D(p => p.x, p => p.y, 11)));
    }

    [Fact]
    public void PolynomialTextIsParsedByDegree()
    {
        // "2x2" stands for 2x², so at x = 3 the value is 18 + 9 + 1 = 28.
        Assert.Equal(2 * 9 + 3 * 3 + 1, new PolinominalFunction("y=2x2+3x+1").calculateFunc(3), 10);
        // The comma is the decimal separator, so the value is -2·4 + 0.5 = -7.5.
        Assert.Equal(-2 * 4 + 0.5, new PolinominalFunction("y=-2x+0,5").calculateFunc(4), 10);
        // A constant with no x term is refused.
        Assert.Throws<ArgumentException>(() => new PolinominalFunction("y=7"));
    }

    [Fact]
    public void RegressionOfDegreeTwoTransforms()
    {
        var r = new PolynomialRegression(2) { Intercept = 1, Weights = new[] { 2.0, 3.0 } };
        // Weights[0] goes with x² and Weights[1] with x, so 2·4 + 3·2 + 1 = 15.
        Assert.Equal(2 * 4 + 3 * 2 + 1, r.Transform(2), 10);
    }

    [Fact]
    public void LeastSquaresSolvesBothWays()
    {
        // Slope 2 and intercept 1 give 2·3 + 1 = 7, and back again (7 − 1) / 2 = 3.
        var line = new LeastSquares(2, 1);
        Assert.Equal(7, line.Solve(3));
        Assert.Equal(3, line.SolveForX(7));
    }
}
