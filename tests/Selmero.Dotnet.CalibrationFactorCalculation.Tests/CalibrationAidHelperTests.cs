using System.Data;
using Selmero.Dotnet.CalibrationFactorCalculation.Services;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;

namespace Selmero.Dotnet.CalibrationFactorCalculation.Tests;

public class CalibrationAidHelperTests
{
    // Norm factor (kg/ha * m * km/h / 1200) to slider position for one machine type.
    internal static readonly SliderPositionFactor[] Table =
    {
        new SliderPositionFactor { machineType = "ZA-V", factor = 10, value = 20 },
        new SliderPositionFactor { machineType = "ZA-V", factor = 30, value = 40 },
        new SliderPositionFactor { machineType = "ZA-V", factor = 50, value = 60 },
        new SliderPositionFactor { machineType = "ZA-M", factor = 10, value = 90 }
    };

    [Fact]
    public void CalibrationFactor_FromBucketTest()
    {
        // 100 kg/ha at 24 m and 10 km/h is norm factor 20; opening 40 delivers factor 30, so the
        // factor is 20 / 30, and the forward calculation with it gives opening 40 back.
        var factor = CalibrationAidHelper.CalculateCalibrationFactorReverseLookUp(24, 10, 100, 40, "za-v", Table);
        Assert.Equal(20.0 / 30, factor, 9);
        Assert.Equal(40, CalibrationAidHelper.CalculateSliderOpening(24, 10, 100, factor, "ZA-V", Table), 9);
        // Old factor 1.0 with the values 110 and 100 must give 1.05.
        Assert.Equal(1.05, CalibrationAidHelper.CalculateNewCalibrationFactor(1.0, 110, 100), 9);
    }

    [Fact]
    public void SliderOpening_InterpolatesTheTable_WithCalibrationFactor()
    {
        // 100 kg/ha * 24 m * 10 km/h / 1200 is norm 20, and that interpolates to opening 30.
        Assert.Equal(30, CalibrationAidHelper.CalculateSliderOpening(24, 10, 100, null, "ZA-V", Table), 9);
        // Calibration factor 2 turns norm 20 into table factor 10, which is the first row, opening
        // 20.
        Assert.Equal(20, CalibrationAidHelper.CalculateSliderOpening(24, 10, 100, 2, "ZA-V", Table), 9);
    }

    [Fact]
    public void SliderOpening_AboveTable_IsClampedToLastOpening_BelowTable_Throws()
    {
        // 500 kg/ha is norm 100, above the last row (50), so the result is held at that row's
        // opening 60.
        Assert.Equal(60, CalibrationAidHelper.CalculateSliderOpening(24, 10, 500, null, "ZA-V", Table));
        // 10 kg/ha is norm 2, below the first row (10). Assert.Throws expects exactly Exception,
        // not a subtype.
        Assert.Throws<Exception>(() => CalibrationAidHelper.CalculateSliderOpening(24, 10, 10, null, "ZA-V", Table));
    }

    [Fact]
    public void SliderOpening_MissingTableOrMachineType_Throws()
    {
        // With no table and no function there is nothing to compute from.
        Assert.Throws<ArgumentNullException>(() => CalibrationAidHelper.CalculateSliderOpening(24, 10, 100, null, "ZA-V", null));
        // The table has no rows for ZA-X.
        Assert.Throws<ConstraintException>(() => CalibrationAidHelper.CalculateSliderOpening(24, 10, 100, null, "ZA-X", Table));
    }

    [Fact]
    public void SliderOpening_FromRegressionFunction_AndItsLimits()
    {
        var function = new SliderPositionFunctionDescription { regressionFunc = "y=2x+5", minX = 5, maxY = 50 };

        // 100 kg/ha is norm 20, so y = 2 * 20 + 5 = 45.
        Assert.Equal(45, CalibrationAidHelper.CalculateSliderOpening(24, 10, 100, null, "ZA-V", null, function), 9);
        // 200 kg/ha is norm 40, so y = 85, which is above maxY 50.
        Assert.Throws<ConstraintException>(() => CalibrationAidHelper.CalculateSliderOpening(24, 10, 200, null, "ZA-V", null, function));
        // 20 kg/ha is norm 4, which is below minX 5.
        Assert.Throws<ConstraintException>(() => CalibrationAidHelper.CalculateSliderOpening(24, 10, 20, null, "ZA-V", null, function));
        // A description without a regression function is rejected the same way.
        Assert.Throws<ConstraintException>(() => CalibrationAidHelper.CalculateSliderOpening(24, 10, 100, null, "ZA-V", null, new SliderPositionFunctionDescription()));
    }

    [Fact]
    public void Timer_ForBucketVolume_RoundsTo5s_OrFallsBackTo30s()
    {
        // 60 kg/min at 1 kg/l is 1 l/s: 47 l take 47 s, shown as 45 s.
        var timer = CalibrationAidHelper.CalculateTimer(47, 60, 1);
        Assert.Equal((45d, false), (timer.Value, timer.IsDefault));

        // 10 l takes only 10 s, so the 30 s default is returned and flagged IsDefault.
        var shortTimer = CalibrationAidHelper.CalculateTimer(10, 60, 1);
        Assert.Equal((30d, true), (shortTimer.Value, shortTimer.IsDefault));
        // This is the inverse: 45 s at 1 l/s is 45 l.
        Assert.Equal(45, CalibrationAidHelper.GetVolumeByTimer(45, 60, 1), 9);
    }

    [Fact]
    public void LeastAmount_DependsOnSpreadVolume_AndHasAMinimum()
    {
        // 60 kg/min gives 60 kg at 200 and 52.5 kg at 250, so the least amount falls as the third
        // argument rises.
        Assert.Equal(60, CalibrationAidHelper.CalculateLeastAmountInKg(60, 1, 200).Value!.Value, 9);
        Assert.Equal(52.5, CalibrationAidHelper.CalculateLeastAmountInKg(60, 1, 250).Value!.Value, 9);
        // A rate of 1 kg/min falls under the minimum, and the default is returned.
        Assert.True(CalibrationAidHelper.CalculateLeastAmountInKg(1, 1, 200).IsDefault);
    }
}
