using Unit_Conversion.Services;

namespace Unit_Conversion.Tests;

public class UnitConverterServiceTests
{
    private readonly UnitConverterService converter = new UnitConverterService();

    [Fact]
    public void FeetToMeters_AndBack()
    {
        // 24 m / 0.3048 m per foot = 78.7401575 ft. Both directions are compared to 6 decimals.
        Assert.Equal(24, converter.ConvertFeetToMeters(78.7401576), 6);
        Assert.Equal(78.7401576, converter.ConvertMetersToFeet(24), 6);
    }

    [Fact]
    public void PoundsPerAcreToKilogramsPerHectare()
    {
        // 1 lb/acre is about 1.12085 kg/ha, so 89.2179122 lb/acre is 100 kg/ha.
        Assert.Equal(100, converter.ConvertPoundsPerAcreToKilogramsPerHectare(89.2179122), 6);
    }
}
