using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;

namespace Selviria.SelmeRo.CalibrationFactorCalculation.Tests;

public class CalibrationFactorCalculationTests
{
    // Norm factor (kg/ha * m * km/h / 1200) to slider position.
    private static readonly SliderPositionFactor[] Table =
    {
        new SliderPositionFactor { machineType = "ZA-V", factor = 10, value = 20 },
        new SliderPositionFactor { machineType = "ZA-V", factor = 50, value = 60 }
    };

    [Fact]
    public void SliderPosition_FromTable_WithCalibrationFactor()
    {
        // 100 kg/ha at 24 m and 10 km/h is factor 20, with calibration factor 0.5 it is 40.
        var result = SliderPositionCalculation.GetSliderPosition(Table, "za-v", 24, 10, 100, 0.5, null);

        // The lower-case "za-v" matches the table's "ZA-V". Factor 40 lies between the rows (10,
        // 20) and (50, 60), which gives position 50.
        Assert.Equal((true, 50d), (result.isValid!.Value, result.sliderPosition!.Value));
    }

    [Fact]
    public void SliderPosition_AboveTable_ReportsMaxWithTheLastPosition()
    {
        // 500 kg/ha gives factor 100, beyond the last row's 50, so the result is not valid, is
        // flagged max and carries the last row's position 60.
        var result = SliderPositionCalculation.GetSliderPosition(Table, "ZA-V", 24, 10, 500, null, null);

        Assert.Equal((false, true, 60d), (result.isValid!.Value, result.isMax!.Value, result.sliderPosition!.Value));
    }

    [Fact]
    public void SliderPosition_FromRegressionFunction_FlagsItsLimits()
    {
        // The function is y = 2x + 5, valid from x 5 up to y 50.
        var function = new SliderPositionFunctionDescription { regressionFunc = "y=2x+5", minX = 5, maxY = 50 };

        // 100 kg/ha is factor 20, and 2·20 + 5 = 45.
        Assert.Equal(45, SliderPositionCalculation.GetSliderPosition(null, "ZA-V", 24, 10, 100, null, function).sliderPosition);
        // 200 kg/ha is factor 40, and 85 is above maxY 50, so it is flagged max and not valid, yet
        // the position is not capped.
        var tooHigh = SliderPositionCalculation.GetSliderPosition(null, "ZA-V", 24, 10, 200, null, function);
        Assert.Equal((true, false, 85d), (tooHigh.isMax!.Value, tooHigh.isValid!.Value, tooHigh.sliderPosition!.Value));
        // 20 kg/ha is factor 4, which is below minX 5.
        Assert.True(SliderPositionCalculation.GetSliderPosition(null, "ZA-V", 24, 10, 20, null, function).isMin);
    }

    [Fact]
    public void SliderPosition_WithoutTableMachineOrFunction_IsInvalid()
    {
        // There is neither a table nor a function.
        Assert.False(SliderPositionCalculation.GetSliderPosition(null, "ZA-V", 24, 10, 100, null, null).isValid);
        // The table has no rows for machine type "ZA-M".
        Assert.False(SliderPositionCalculation.GetSliderPosition(Table, "ZA-M", 24, 10, 100, null, null).isValid);
        // The function description has no regression text.
        Assert.False(SliderPositionCalculation.GetSliderPosition(null, "ZA-V", 24, 10, 100, null, new SliderPositionFunctionDescription()).isValid);
        // A text without numeric coefficients gives an invalid result rather than an exception.
        Assert.False(SliderPositionCalculation.GetSliderPosition(null, "ZA-V", 24, 10, 100, null, new SliderPositionFunctionDescription { regressionFunc = "y=ax+b" }).isValid);
    }

    [Fact]
    public void ZgBSlider_SwitchesToGear2_AndCapsAt68()
    {
        var result = ZgBSliderCalculation.GetZgBSlider(36, 15, 500, 1);
        Assert.Equal((2, 36.486), (result.gearPosition!.Value, Math.Round(result.sliderPosition!.Value, 3)));
        // At 30 km/h the same setting is flagged max and not valid.
        Assert.Equal((true, false), (ZgBSliderCalculation.GetZgBSlider(36, 30, 500, 1).isMax!.Value, ZgBSliderCalculation.GetZgBSlider(36, 30, 500, 1).isValid!.Value));
    }

    [Fact]
    public void DiscAdjustment_PicksTheRuleForDiscAndMaterial()
    {
        var rule = ZgBDiscAdjustment.GetDiscAdjustment("OM 15-24", new AppFilterElement { materialType = "kalkammonsalpeter", sampleType = "granuliert" });

        // The rule maps 10 to 10 with the short transformation and to 9 with the long one.
        Assert.Equal((10, 9), (rule.transformationFuncShort(10)!.Value, rule.transformationFuncLong(10)!.Value));
        // Without a filter element no rule is found.
        Assert.Null(ZgBDiscAdjustment.GetDiscAdjustment("OM 15-24", null));
    }
}
