using Selviria.SelmeRo.SpreadTestCalculation.Public;

namespace Selviria.SelmeRo.SpreadTestCalculation.Public.Tests;

public class TsGrenzstreuenTests
{
    // VG8 at 720 rpm and 24 m, throw width 28.8 m (ratio 1.2), angle -25, grain 3.2 mm.
    private static TsGrenzstreuen Vg8() => new TsGrenzstreuen(Discs.VG8, 720, 24, -25, 28.8, 3.2);

    [Fact]
    public void BorderSetting_FromTheTables()
    {
        var grenz = Vg8().grenzSetting;

        // Base quantity 18.5 (angle -20 stepped down to -38, grain 3.5), width factor 0.925,
        // speed factor 1.05 at 720 rpm.
        Assert.Equal(("A", 1d, 500d), (grenz.teleskop, grenz.positionTeleskop, grenz.drehzahl));
        Assert.Equal(18.5 * 0.925 * 1.05, grenz.mengenreduzierung, 9);
    }

    [Fact]
    public void EdgeAndDitchSettings_DeriveFromTheBorderSetting()
    {
        var setting = Vg8();

        Assert.Equal((0d, 500d), (setting.randSetting.mengenreduzierung, setting.randSetting.drehzahl));
        Assert.Equal(setting.grenzSetting.mengenreduzierung + 10, setting.grabenSetting.mengenreduzierung, 9);
    }

    [Fact]
    public void DiscWithoutBorderTables_Throws()
    {
        Assert.Throws<KeyNotFoundException>(() => new TsGrenzstreuen(Discs.Ts20, 720, 24, -25, 28.8, 3.2));
    }
}
