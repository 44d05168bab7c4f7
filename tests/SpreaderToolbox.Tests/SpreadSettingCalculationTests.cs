using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.Services.Calculation;
using SpreaderToolbox.Services.EasyMix;

namespace SpreaderToolbox.Tests;

public class SpreadSettingCalculationTests
{
    // The ZGB belt floor dosage needs no slider table, so no slider factor service is given.
    private readonly SpreadSettingCalculationService service = new(new EasyMixService(), null!);

    /// <summary>
    /// Weight 1.0 kg/l and calibration factor 1.0 leave the slider result to depend on width, speed
    /// and rate alone.
    /// </summary>
    private static AppFilterElement Kas => new() { name = "KAS", acWinkel50 = 30, kdMittel = 3.0, weight1L = 1.0, massAma = 100, calFactor = 1.0 };

    [Fact]
    public async Task A_fertiliser_gives_a_setting_for_disc_and_width_and_a_slider_opening_for_rate_and_speed()
    {
        var setting = await service.GenerateSpreadSetting(Kas, new Diary { spreadVolumne = 300 }, new Disc { type = "VG8" }, 24);

        Assert.Equal(24, setting.workingWidth);
        Assert.InRange(setting.normalSpreading.discSpeed!.Value, 1, 1200);
        Assert.Equal(3, setting.boundarySpreadSettings.Count);
        Assert.Equal(300, setting.manualSliderPosition.applicationRate);

        await service.CreateManualSliderPosition(setting, "ZGTS", 12, 24, 300, true);

        // 24 m * 12 km/h * 300 kg/ha / (3700 * 1.0 kg/l) = 23.35 in gear 1
        var slider = setting.manualSliderPosition;
        // The 23.35 above is rounded to one decimal, which gives 23.4.
        Assert.Equal((23.4, 1, true, 12d), (slider.sliderPos!.Value, slider.gearPosition!.Value, slider.isValid!.Value, slider.workingSpeed!.Value));
    }

    [Fact]
    public async Task A_rate_beyond_the_spreader_is_marked_max_and_invalid()
    {
        // The diary has no rate, so the only rate is the one passed below.
        var setting = await service.GenerateSpreadSetting(Kas, new Diary(), new Disc { type = "VG8" }, 24);

        await service.CreateManualSliderPosition(setting, "ZGTS", 12, 24, 5000, true);

        var slider = setting.manualSliderPosition;
        // In gear 1 the formula above gives 24 * 12 * 5000 / 3700 = 389. The opening stops at 68,
        // flagged max and not valid.
        Assert.Equal((68d, true, false), (slider.sliderPos!.Value, slider.isMax!.Value, slider.isValid!.Value));
    }
}
