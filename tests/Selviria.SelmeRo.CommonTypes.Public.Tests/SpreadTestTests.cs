using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;

namespace Selviria.SelmeRo.CommonTypes.Public.Tests;

public class SpreadTestTests
{
    [Fact]
    public void FromJson_ReadsTestWithMaterialTestAndBoundarySetting()
    {
        var test = SpreadTest.FromJson(@"{""spreadTestId"":7,""deliveryDate"":""2021-03-04T05:06:07+00:00"",
            ""materialTest"":{""supplyRow"":{""material"":{""name"":""KAS 27""}},""materialTestResult"":{""acWinkel50"":12.5}},
            ""settings"":[{""discSpeed"":750,""boundarySpreadSetting"":{""type"":""tsSystem"",""tsSystem"":{}}}]}");

        // The JSON's spreadTestId lands in collectionId.
        Assert.Equal(7, test.collectionId);
        // The value carries a +00:00 offset and is compared in UTC, so the test holds in any local
        // time zone.
        Assert.Equal(new DateTime(2021, 3, 4, 5, 6, 7, DateTimeKind.Utc), test.deliveryDate!.Value.ToUniversalTime());
        Assert.Equal("KAS 27", test.materialTest.supplyRow.material.name);
        Assert.Equal(12.5, test.materialTest.materialTestResult.acWinkel50);
        Assert.Equal("tsSystem", test.settings[0].boundarySpreadSetting.type);
        Assert.NotNull(test.settings[0].boundarySpreadSetting.tsSystem);
    }

    [Fact]
    public void FromJson_UnreadableDate_IsCaughtAndNotThrown()
    {
        // An unreadable date is replaced by the current local time, so it must lie between these
        // two clock readings.
        var before = DateTime.Now;
        var test = SpreadTest.FromJson(@"{""spreadTestId"":1,""deliveryDate"":""not a date""}");

        Assert.InRange(test.deliveryDate!.Value, before, DateTime.Now);
    }

    [Fact]
    public void FromJson_BrokenJson_Throws()
    {
        // ThrowsAny also accepts subclasses, since a truncated document may raise a more specific
        // JsonException.
        Assert.ThrowsAny<Newtonsoft.Json.JsonException>(() => SpreadTest.FromJson("{\"spreadTestId\":"));
    }
}
