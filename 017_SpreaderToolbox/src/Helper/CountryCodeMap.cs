/*
 * Turns a two-letter country code into a display name for the current culture, or returns the code
 * unchanged when no region matches it.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SpreaderToolbox.Resx;

namespace SpreaderToolbox.Helper {
  public static class CountryCodeMap {
    public static readonly string CUSTOM_INTERNATIONAL_CODE = "ii";

    private static IEnumerable<RegionInfo> regions = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                                                                .Select(x => new RegionInfo(x.Name));

    public static string GetCountryName(string isoCountryCode) {
      // The custom international code is checked first, with a case-sensitive match.
      if (isoCountryCode == CUSTOM_INTERNATIONAL_CODE)
        return AppResources.CountryCodeNameInternational;

      // Both sides are lowercased, so "DE" and "de" match. The region sequence is rebuilt from all
      // specific cultures on each call.
      var region = regions.FirstOrDefault((RegionInfo reg) => reg.TwoLetterISORegionName.ToLower().Equals(isoCountryCode.ToLower()));

      var countryName = isoCountryCode;

      if (region != null) {
        countryName = IsoNames.CountryNames.GetName(CultureInfo.CurrentCulture, isoCountryCode);
      }

      return countryName;
    }
  }
}
