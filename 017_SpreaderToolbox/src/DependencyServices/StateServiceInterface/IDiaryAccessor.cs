/*
 * Reads and writes XT monitoring values and XT state in the diary. It also gives their count and a
 * percentile value, reads spread quality references, and exposes the sync token, the spread
 * setting id, the material favorite and the test description.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.UserDependencies;
using SpreaderToolbox.Models.Intern.ArgusXt;
using System.Collections.Generic;

namespace SpreaderToolbox.DependencyServices.StateServiceInterface
{
    public interface IDiaryAccessor
    {
        void WriteXtDataToDiary(SpreaderMonitoringValue smv);

        List<SpreaderMonitoringValue> ReadXtDataFromDiary();

        int GetCountOfMonitoringValues();

        /// <summary>
        /// Returns a single SpreaderMonitoringValue rather than a list.
        /// </summary>
        SpreaderMonitoringValue CalculatePercentil();

        List<SpreadQualityReference> ReadSpreadQualityReferences();

        uint bleSyncToken { get; }

        uint spreadSettingId { get; }

        ArgusXTOnlineState GetXtState();

        void StoreXtState(ArgusXTOnlineState argusXtOnlineState);

        MaterialFavorite GetMaterialFavorite();

        string GetTestDescription();
    }
}
