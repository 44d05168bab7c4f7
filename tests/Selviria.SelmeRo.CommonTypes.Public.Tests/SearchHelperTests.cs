using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;

namespace Selviria.SelmeRo.CommonTypes.Public.Tests;

/// <summary>
/// Each test builds its elements fresh, because FindSimilar writes the score into the element's own
/// rank field.
/// </summary>
public class SearchHelperTests
{
    [Fact]
    public void FindSimilar_RanksNameAndNutrientMatchesBestFirst()
    {
        var urea = new AppFilterElement { name = "Urea granular", n = 46 };
        var kas = new AppFilterElement { name = "KAS", n = 27 };
        var filter = new AppFilterElement { searchName = "urea", n = 46 };

        // KAS matches neither the search name nor the nitrogen value of 46, so it is left out of
        // the result.
        var result = new[] { kas, urea }.FindSimilar(filter).ToList();

        Assert.Equal(new[] { urea }, result);
        // The score is read back from the element itself, not from the returned list.
        Assert.Equal(35, urea.rank);
    }

    [Fact]
    public void FindSimilar_DropsOtherMachineTypesAndExcludedCountries()
    {
        var otherMachine = new AppFilterElement { name = "A", machineTypes = new List<string> { "ZA-TS" } };
        var excluded = new AppFilterElement { name = "B", country = "de", countriesExcluded = new List<string> { "fr" } };
        var includeOnly = new AppFilterElement { name = "C", country = "de", countriesIncludeOnly = new List<string> { "de" } };
        var kept = new AppFilterElement { name = "D", machineTypes = new List<string> { "ZA-V" } };
        var filter = new AppFilterElement { country = "fr", machineTypes = new List<string> { "ZA-V" } };

        // The filter country is fr: B excludes fr, C is limited to de, and A lists only another
        // machine type, so D alone remains.
        var result = new[] { otherMachine, excluded, includeOnly, kept }.FindSimilar(filter);

        Assert.Equal(new[] { kept }, result);
    }

    [Fact]
    public void FindSimilar_NullFilter_ReturnsEmpty()
    {
        // A null filter gives an empty result instead of throwing.
        Assert.Empty(new[] { new AppFilterElement { name = "A" } }.FindSimilar(null));
    }
}
