/*
 * Supplies the active culture, its two-letter language and the preferred countries, which come
 * from the user setting loaded through the property service or, without one, from the culture's
 * region.
 */
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Synchronization;
using System.Collections.Generic;
using System.Globalization;
using SpreaderToolbox.Core.Models;

namespace SpreaderToolbox
{
    public sealed class CultureInfoService : ICultureInfoService
    {
        private readonly IPropertyService propertyService;
        /// <summary>
        /// Null means no override, so the getter falls back to the current culture, and assigning
        /// null restores that fallback.
        /// </summary>
        private CultureInfo culture = null;

        public CultureInfoService(IPropertyService propertyService)
        {
            this.propertyService = propertyService;
        }

        public CultureInfo Culture
        {
            get => culture ?? CultureInfo.CurrentCulture;
            set => culture = value;
        }

        public string PrimaryLanguage => Culture.TwoLetterISOLanguageName;

        public IReadOnlyList<string> PreferredCountries
        {
            get
            {
                var userSetting = propertyService.LoadUserSetting();
                // A saved user setting always wins, even if its country filter is empty or missing.
                if (userSetting != null)
                {
                    // A null filter becomes a new empty list, so callers never receive null.
                    return userSetting.CountryFilter ?? new List<string>();                    
                }
                else
                {
                    // A culture named "de-AT" yields the single country "AT".
                    var ri = new RegionInfo(Culture.Name);
                    return new[] { ri.TwoLetterISORegionName };
                }
            }
        }
    }
}
