// Stands in for IsoNames.CountryNames (IsoNames package, not served): the name of a country by its
// ISO 3166 two-letter code, from the region data of this machine's .NET.
using System;
using System.Globalization;

namespace IsoNames
{
    public static class CountryNames
    {
        /// <summary>
        /// The English name for English (and invariant) cultures, else the name in the region's
        /// own language; null for an unknown code.
        /// </summary>
        public static string GetName(CultureInfo culture, string isoCode)
        {
            try
            {
                var region = new RegionInfo(isoCode);
                return culture.TwoLetterISOLanguageName is "en" or "iv" ? region.EnglishName : region.NativeName;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}
