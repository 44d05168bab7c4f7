/*
 * Picks the spread setting currently in effect for a diary: the one from the newest mobile test
 * kit test, or the initial setting when there are no tests.
 */
using System.Linq;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;

#nullable enable

namespace SpreaderToolbox.ProductDatabase.Models
{
    public static class DiaryExtensions
    {
        public static SpreadSetting GetCurrentSpreadSettings(this Diary diary)
        {
            if (diary.mobileTestKitTests == null || diary.mobileTestKitTests.Count == 0)
            {
                return diary.initialSpreadSetting;
            }

            // OrderByDescending is stable, so among tests with equal CreatedAt values the first
            // one in list order wins.
            return diary.mobileTestKitTests
                .OrderByDescending(h => h.CreatedAt)
                .First().SpreadSetting;
        }
    }
}
