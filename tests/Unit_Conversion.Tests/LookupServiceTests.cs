using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.System;
using Unit_Conversion.Enums;
using Unit_Conversion.Exceptions;
using Unit_Conversion.Services;

namespace Unit_Conversion.Tests;

public class LookupServiceTests
{
    /// <summary>
    /// Ranges include GteStart and exclude LtEnd. Imperial widths are in feet, metric in meters.
    /// </summary>
    private static LookupService Service()
    {
        var service = new LookupService();
        service.SetLookupData(new[]
        {
            new WorkingWidthLookupObject { GteStart = 70, LtEnd = 85, UnitType = "imperial", SpreadSettingWidth = 24 },
            new WorkingWidthLookupObject { GteStart = 85, LtEnd = 100, UnitType = "imperial", SpreadSettingWidth = 28 },
            new WorkingWidthLookupObject { GteStart = 20, LtEnd = 26, UnitType = "metric", SpreadSettingWidth = 24 }
        });
        return service;
    }

    [Fact]
    public void GetRealWorkingWidths_MapsFeetToNominalWidth_AndDropsUnmatched()
    {
        // 80 lies in [70, 85) and gives 24. 85 is excluded from that range but starts [85, 100)
        // and gives 28. 200 matches nothing and is dropped. "IMPERIAL" matches the table's
        // "imperial", so unit types match without regard to case.
        var widths = Service().GetRealWorkingWidths(new double[] { 80, 85, 200 }, MeasurementSystem.IMPERIAL.ToString());

        Assert.Equal(new double[] { 24, 28 }, widths);
    }

    [Fact]
    public void GetDbRefObjects_KeysMatchesByRequestedWidth()
    {
        var element = new SpreadSettingFilterElement { WorkingWidthMeter = 24 };

        // 21 lies in [20, 26), which gives width 24, so the element with 24 m is returned under
        // the requested 21. The 28 m element has no match.
        var result = Service().GetDbRefObjects(new[] { element, new SpreadSettingFilterElement { WorkingWidthMeter = 28 } }, new double[] { 21 }, "Metric");

        Assert.Equal(new[] { new KeyValuePair<double, SpreadSettingFilterElement>(21, element) }, result);
    }

    [Fact]
    public void Lookup_WithoutTable_Throws()
    {
        // A service whose lookup data was never set throws on lookup, rather than returning
        // nothing.
        Assert.Throws<LookupTableNotInitialized>(() => new LookupService().GetRealWorkingWidths(new double[] { 80 }, "imperial"));
    }

    [Theory]
    [InlineData("")]
    [InlineData("furlong")]
    public void Lookup_WithUnknownUnitType_Throws(string unitType)
    {
        // Both an empty unit type and an unknown one are refused.
        Assert.Throws<WrongUnitTypeException>(() => Service().GetRealWorkingWidths(new double[] { 80 }, unitType));
    }
}
