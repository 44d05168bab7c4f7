using Selviria.SelmeRo.CommonTypes.Public.Common.Easymix;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.SpreadTestCalculation.Public;

namespace Selviria.SelmeRo.EasyMix.Tests;

public class EasyMixFunctionsTests
{
    /// <summary>
    /// Both components carry the lab values the width regression needs (angle, kdMittel, weight1L,
    /// massAma), in amounts 40 and 60.
    /// </summary>
    private static List<AppFilterMixComponent> TwoComponents() => new()
    {
        new AppFilterElement { name = "KAS", acWinkel50 = 30, kdMittel = 3.0, weight1L = 1.0, massAma = 100 }.ToAppFilterMixComponent(40),
        new AppFilterElement { name = "Kali", acWinkel50 = 20, kdMittel = 3.5, weight1L = 1.2, massAma = 120 }.ToAppFilterMixComponent(60)
    };

    [Fact]
    public void ToAppFilterMixComponent_CopiesTheElementAndSetsTheAmount()
    {
        var component = new AppFilterElement { name = "KAS", n = 27 }.ToAppFilterMixComponent(60);

        Assert.Equal(("KAS", 27d, 60d), (component.name, component.n!.Value, component.Amount!.Value));
        // A null element gives a null component rather than an exception.
        Assert.Null(((AppFilterElement)null).ToAppFilterMixComponent(60));
    }

    [Fact]
    public void ThrowingWidths_UseTheWeightedAverageAngle_AndSkipIncompleteComponents()
    {
        var components = TwoComponents();
        // This component lacks kdMittel, weight and mass, so it gets no row of its own, yet its
        // angle and amount still count in the average below.
        components.Add(new AppFilterElement { name = "no lab values", acWinkel50 = 50 }.ToAppFilterMixComponent(10));

        var mix = EasyMixFunctions.CalculateThrowingWidths(components);

        Assert.Equal(new[] { "KAS", "Kali" }, mix.Select(m => m.Name));
        // (30 * 40 + 20 * 60 + 50 * 10) / 110
        Assert.All(mix, m => Assert.Equal(26.3636, m.ThrowingAngleSk, 4));
        // The width is the regression result for the averaged angle with KAS's own kd 3.0, weight
        // 1.0 and mass 100, so the two must match exactly.
        Assert.Equal(new ThrowingWidthCalculation().CalcThrowingWidth(mix[0].ThrowingAngleSk, 3.0, 1.0, 100), mix[0].ThrowingWidthSk);
    }

    [Fact]
    public void OptSettings_BlendTwoComponentsToOneDiscSpeed()
    {
        var mix = EasyMixFunctions.CalculateThrowingWidths(TwoComponents());

        // The first entry is the blend, named "complete", followed by one entry per component, all
        // at a single disc speed.
        var settings = EasyMixFunctions.CalcOptSettings(mix, new Disc { type = "AutoTS 20" }, 24);

        Assert.Equal(new[] { "complete", "KAS", "Kali" }, settings.Select(s => s.Name));
        Assert.Single(settings.Select(s => s.DiscSpeed).Distinct());
        // The blend's width is the weighted median of the component widths.
        Assert.InRange(settings[0].ThrowingWidthSk, mix[0].ThrowingWidthSk, mix[1].ThrowingWidthSk);
        var kas = settings[1];
        // The drop point is the gap between the disc throwing angle and the SK angle converted to
        // the TS 20 disc at the shared speed.
        Assert.Equal(kas.ThrowingAngle!.Value - SkThrowingAngleCalculation.ToDisc(Discs.Ts20, kas.DiscSpeed!.Value, kas.ThrowingAngleSk), kas.DropPoint!.Value, 9);
        Assert.True(kas.ThrowingAngle >= 17);
    }

    [Fact]
    public void OptSettings_UnknownDisc_GivesNoSetting_EmptyMixThrows()
    {
        var mix = EasyMixFunctions.CalculateThrowingWidths(TwoComponents());

        // A disc type that selects no known disc gives no settings, while an empty mix throws.
        Assert.Empty(EasyMixFunctions.CalcOptSettings(mix, new Disc { type = "Auto XY 1" }, 24));
        Assert.Throws<InvalidOperationException>(() => EasyMixFunctions.CalcOptSettings(new List<MixData>(), new Disc { type = "AutoTS 20" }, 24));
    }
}
