using SpreaderToolbox.Core.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Models.Intern.ArgusXt;
using SpreaderToolbox.Models.Intern.EasyCheckModels;
using Microsoft.Extensions.Logging;
using Xamarin.Essentials;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.UserDependencies;
using Microsoft.AppCenter;
using Selviria.SelmeRo.BasicCalculation.Public;

namespace SpreaderToolbox.Services.StateServices
{
    /// <summary>
    ///  Service that accesses the data from the Diaries in the DiaryStateService
    /// </summary>
    public class DiaryAccessor : IDiaryAccessor
    {
        private readonly IDiaryStateService _diaryStateService;
        private readonly IPropertyService _propertyService;

        public DiaryAccessor(IDiaryStateService diaryStateService, IPropertyService propertyService)
        {
            _diaryStateService = diaryStateService;
            _propertyService = propertyService;
        }

        /// <summary>
        /// calculates the percentil values from the spreadermonitoringvalues of the actual diary
        /// </summary>
        /// <returns>a datum for the percentilvalues</returns>
        public SpreaderMonitoringValue CalculatePercentil()
        {
            var list = ReadXtDataFromDiary();
            // Returns null when there is no current diary or its monitoring value list is null.
            if (list == null)
            {
                return null;
            }
            // The median is taken over the five most recent values by meanTimestamp, or fewer if
            // the diary holds fewer.
            var sorted = list.OrderBy(x => x.meanTimestamp).TakeLast(5).ToList();
            SpreaderMonitoringValue percentile50 = XtHelper.CalcPercentile(sorted, 0.5);
            return percentile50;
        }

        /// <summary>
        /// Creates SpreadQualityReferences from a diary.
        /// </summary>
        /// <returns>Quality References for chart</returns>
        public List<SpreadQualityReference> ReadSpreadQualityReferences()
        {
            Diary diary = GetActualDiary();

            List<HistoryElement> mtktList = diary?.mobileTestKitTests;

            List<SpreadQualityReference> qualityReferences = new List<SpreadQualityReference>();
            // if diary has an initial spreadsetting with reference throwing values, add it to the series
            if (
                diary?.initialSpreadSetting?.referenceThrowingAngle50 != null &&
                diary?.initialSpreadSetting?.referenceThrowingWidth50 != null
                )
            {
                qualityReferences.Add(new SpreadQualityReference()
                {
                    createdAt = diary.initialSpreadSetting.createdAt ?? DateTime.Now,
                    distributionQuality = VkToDistributionQualityConverter.ToDistributionQuality(diary.initialSpreadSetting.coefficientOfVariation),
                    qualitySource = QualitySource.SpreadTable,
                    normalizedThrowingAngleSk = diary.initialSpreadSetting.referenceThrowingAngle50.Value,
                    normalizedThrowingWidthSk = diary.initialSpreadSetting.referenceThrowingWidth50.Value,
                }
                    );
            }

            //do not show the Series if there is no Data available
            if (mtktList == null || !mtktList.Any())
            {
                return qualityReferences;
            }

            foreach (var historyElement in mtktList)
            {
                if (historyElement?.MobileTestkitValues?.Any() == true)
                {
                    // Each iteration reads the diary again, and each read refreshes the diary
                    // state service.
                    var xtDataPerTestKit = ReadXtDataFromDiary();
                    // Only the four latest values recorded strictly before the test are used. If
                    // createdAt is null, the comparison is false for every value, so none are
                    // selected.
                    SpreaderMonitoringValue smv = xtDataPerTestKit == null ? null :
                        XtHelper.CalcPercentile(xtDataPerTestKit.Where(t => t.meanTimestamp < historyElement.CreatedAt).OrderBy(x => x.meanTimestamp).TakeLast(4), 0.5);
                    // Tests for which no median can be formed are left out of the series.
                    if (smv != null)
                    {
                        var CoV = historyElement.MobileTestkitValues.GetCoefficientOfVariation();
                        // Scaled by 100, so a coefficient of 0.08 becomes 8. A null coefficient
                        // stays null.
                        double? distributionQuality = 100 * CoV;

                        SpreadQualityReference qualityReference = new SpreadQualityReference()
                        {
                            createdAt = historyElement.CreatedAt ?? DateTime.Now,
                            distributionQuality = VkToDistributionQualityConverter.ToDistributionQuality(distributionQuality),
                            normalizedThrowingAngleSk = smv.normalizedThrowingAngleSk,
                            normalizedThrowingWidthSk = smv.normalizedThrowingWidthSk,
                            qualitySource = QualitySource.EasyCheck,
                        };

                        qualityReferences.Add(qualityReference);
                    }
                }
            }

            return qualityReferences;
        }

        /// <summary>
        /// gets the BleSyncToken from the current diary
        /// </summary>
        public uint bleSyncToken => GetActualDiary()?.bleSyncToken ?? uint.MaxValue;

        /// <summary>
        /// gets the spreadsettingid from the current diary
        /// </summary>
        public uint spreadSettingId => (uint?)GetActualDiary()?.initialSpreadSetting?.spreadSettingId ?? uint.MaxValue;

        /// <summary>
        /// gets the spreadmonitoringvalues from the actual diary
        /// </summary>
        /// <returns></returns>
        public List<SpreaderMonitoringValue> ReadXtDataFromDiary()
        {
            Diary diary = GetActualDiary();
            return diary?.spreaderMonitoringValues;
        }

        /// <summary>
        /// gets the count of the spreadermonitoringvalues in the actual diary
        /// </summary>
        public int GetCountOfMonitoringValues()
        {
            Diary diary = GetActualDiary();
            return diary?.spreaderMonitoringValues?.Count ?? 0;
        }

        /// <summary>
        /// saves the spreadermonitoringvalues to the actual diary
        /// </summary>
        /// <param name="smv"></param>
        /// <exception cref="ArgumentNullException"></exception>
        public void WriteXtDataToDiary(SpreaderMonitoringValue smv)
        {
            var diary = GetActualDiary();
            if (diary == null)
            {
                // The case where no current diary exists is reported as ArgumentNullException.
                throw new ArgumentNullException(nameof(diary));
            }
            // smv is passed on without a null check.
            _diaryStateService?.SaveXtData(diary, smv);
        }

        public ArgusXTOnlineState GetXtState()
        {
            // Unlike StoreXtState, this has no null check, so a missing current diary throws
            // NullReferenceException here.
            return GetActualDiary().argusXtOnlineState;
        }
        public void StoreXtState(ArgusXTOnlineState argusXtOnlineState)
        {
            var diary = GetActualDiary();
            if (diary == null)
            {
                throw new ArgumentNullException(nameof(diary));
            }
            diary.argusXtOnlineState = argusXtOnlineState;
            // The change time is set before the update so it is saved together with the new state.
            diary.alteredAt = DateTime.Now;
            _diaryStateService.UpdateDiary(diary);
        }

        /// <summary>
        /// Gets the material of the current diary. 
        /// </summary>
        /// <returns></returns>
        public MaterialFavorite GetMaterialFavorite()
        {
            return GetActualDiary().materialFavorite;
        }


        /// <summary>
        /// Gets the testDescription from the current diary. 
        /// </summary>
        /// <returns></returns>
        public string GetTestDescription()
        {
            return GetActualDiary().testDescription;
        }

        /// <summary>
        /// reads the actual diary from the PropertyService
        /// </summary>
        /// <returns>the redeived Diary</returns>
        private Diary GetActualDiary()
        {
            // The cache is refreshed on every access, so each member works on the latest stored
            // diaries.
            _diaryStateService.LoadAndRefresh();
            string diaryId = _propertyService?.LoadDiary();
            // Returns the first diary whose id matches the stored id, or null when none matches or
            // no id is stored.
            return _diaryStateService.cachedDiaries.Where(x => x.id.Equals(diaryId)).FirstOrDefault();
        }
    }
}
