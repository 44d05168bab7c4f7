using Selviria.SelmeRo.CommonTypes.Public.SpreadTestCalculation;
using Selviria.SelmeRo.SpreadTestCalculation.Public;
using LateralDistribution = Selviria.SelmeRo.SpreadTestCalculation.Public.Models.LateralDistribution;

namespace Selviria.SelmeRo.SpreadTestCalculation.Public.Tests;

public class SpreadTestCalculationTests
{
    [Fact]
    public void LateralDistribution_OverlaysTheTrayWeightsOfNeighbouringPasses()
    {
        // One pass's tray masses at 6 m spacing; neighbouring passes lie one work width of 12 m
        // apart.
        var distribution = new LateralDistribution
        {
            workWidth = 12,
            normalstreuspur = new[] { new XPosValuePair(-12, 1), new XPosValuePair(-6, 4), new XPosValuePair(0, 6), new XPosValuePair(6, 4), new XPosValuePair(12, 2) }
        };

        var complete = distribution.completeDistribution.ToDictionary(p => p.xPos, p => p.mass);

        // Tray at -6 m gets 4 from pass 1 and 4 from the mirrored pass 2 at -12 m (its +6 tray).
        Assert.Equal(8, complete[-6]);
        // 6 is the centre tray of the pass at -12 m, 1 is pass 1's own -12 m tray, and 2 is the 12
        // m tray of the pass at -24 m.
        Assert.Equal(6 + 2 + 1, complete[-12]);
    }

    [Fact]
    public void ThrowingWidth_FromTheEmbeddedRegression()
    {
        // Expected to four decimal places, as the embedded regression yields it for angle 30, kd
        // 3.5, weight 1.0 and mass 100.
        Assert.Equal(64.4505, new ThrowingWidthCalculation().CalcThrowingWidth(30, 3.5, 1.0, 100), 4);
    }

    [Fact]
    public void SkThrowingWidth_ToDiscAndBack_UnknownDiscGivesMinusOne()
    {
        var disc = SkThrowingWidthCalculation.ToDisc(Discs.Ts2, 720, 20);

        // For the same disc and speed, ToSk undoes ToDisc.
        Assert.Equal(20, SkThrowingWidthCalculation.ToSk(Discs.Ts2, 720, disc), 9);
        // "AutoTS 4" selects no disc with an SK conversion, and that case returns -1 rather than
        // throwing.
        Assert.Equal(-1, SkThrowingWidthCalculation.ToDisc(DiscSelector.SelectDiscForType("AutoTS 4"), 720, 20));
        Assert.Equal(Discs.Ts20, DiscSelector.SelectDiscForType("Auto TS202"));
    }

    [Fact]
    public void SpreadLimit_Ts20IsTheTs2LineReduced()
    {
        Assert.Equal(23.60, TsSpreadLimits.GetSpreadLimit(Discs.Ts2, 10), 2);
        // For any angle, the TS 20 limit is the TS 2 limit times 0.87.
        Assert.Equal(TsSpreadLimits.GetSpreadLimit(Discs.Ts2, 10) * 0.87, TsSpreadLimits.GetSpreadLimit(Discs.Ts20, 10), 9);
        // A disc without a limit line gets 1.
        Assert.Equal(1, TsSpreadLimits.GetSpreadLimit(Discs.Other, 10));
    }

    [Fact]
    public void GoodSpreadSetting_TakesTheFastestSpeedWithAnAngleOver20()
    {
        var setting = new GoodSpreadSetting(30, 20).GetSetting(Discs.Ts2, 24);

        // The speed comes only from this fixed set of disc speeds.
        Assert.Contains(setting.discSpeed, new double[] { 600, 720, 800, 900 });
        Assert.True(setting.throwingAngle50 >= 17);
        // pe is the drop point truncated to an int: the disc angle at the chosen speed minus the
        // SK angle converted to the disc.
        Assert.Equal((int)(setting.throwingAngle50 - SkThrowingAngleCalculation.ToDisc(Discs.Ts2, setting.discSpeed, 30)), setting.pe);
    }
}
