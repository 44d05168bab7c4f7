using Selmero.Dotnet.CalibrationFactorCalculation.Extensions;
using Selmero.Dotnet.CalibrationFactorCalculation.Models;
using Selmero.Dotnet.CalibrationFactorCalculation.Services;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;

namespace Selmero.Dotnet.CalibrationFactorCalculation.Tests;

public class SliderPositionCalculationTests
{
    [Fact]
    public void GetSliderPosition_FromTable()
    {
        // This is the same case as the table test: norm 20 gives opening 30, here reported as a
        // valid result.
        var result = SliderPositionCalculation.GetSliderPosition(CalibrationAidHelperTests.Table, "ZA-V", 24, 10, 100, null, null);

        Assert.Equal((true, 30d), (result.IsValid!.Value, result.SliderPosition!.Value));
    }

    [Fact]
    public void GetSliderPosition_AboveTable_ReportsMaxWithTheLastOpening()
    {
        // Instead of throwing, an out-of-range case is reported as invalid, with IsMax set and the
        // clamped opening.
        var result = SliderPositionCalculation.GetSliderPosition(CalibrationAidHelperTests.Table, "ZA-V", 24, 10, 500, null, null);

        Assert.Equal((false, true, 60d), (result.IsValid!.Value, result.IsMax!.Value, result.SliderPosition!.Value));
    }

    [Fact]
    public void GetSliderPosition_UnknownMachineOrBrokenFunction_IsInvalid()
    {
        // A null machine type and an unusable function give IsValid false rather than an
        // exception.
        Assert.False(SliderPositionCalculation.GetSliderPosition(CalibrationAidHelperTests.Table, null, 24, 10, 100, null, null).IsValid);
        Assert.False(SliderPositionCalculation.GetSliderPosition(null, "ZA-V", 24, 10, 100, null,
            new Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SliderPositionFunctionDescription { regressionFunc = "y=ax+b" }).IsValid);
    }

    [Fact]
    public void ZgBSlider_SwitchesToGear2_AndCapsAt68()
    {
        // At 15 km/h the slider moves to gear 2.
        var result = new SpreadVolumeControl().GetZgBSlider(36, 15, 500, 1);
        Assert.Equal((2, 36.486), (result.GearPosition!.Value, Math.Round(result.SliderPosition!.Value, 3)));

        // At 30 km/h the opening is capped at 68, flagged IsMax and marked invalid.
        var max = new SpreadVolumeControl().GetZgBSlider(36, 30, 500, 1);
        Assert.Equal((true, false, 68d), (max.IsMax!.Value, max.IsValid!.Value, max.SliderPosition!.Value));
    }

    [Fact]
    public void DiscAdjustment_PicksTheRuleForDiscAndMaterial()
    {
        var rule = new DiscReCalculation().GetDiscAdjustment("OM 15-24", new AppFilterElement { materialType = "kalkammonsalpeter", sampleType = "granuliert" });

        // For this disc and material, the short function leaves 10 as it is and the long one
        // lowers it to 9.
        Assert.Equal((10, 9), (rule.TransformationFuncShort(10)!.Value, rule.TransformationFuncLong(10)!.Value));
        // No rule matches this material, so the result is null, not an empty rule.
        Assert.Null(new DiscReCalculation().GetDiscAdjustment("OM 15-24", new AppFilterElement { materialType = "gibtsnicht" }));
    }
}
