/*
 * Holds diary, Easymix and Easycheck state as settable properties. It declares the operations that
 * initialize, change and clear that state, from diary creation and update to material favorite,
 * disc and Easymix item selection and spread setting calculation.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.UserDependencies;
using SpreaderToolbox.Models.State;
using SpreaderToolbox.Models.UI.CustomListItems;

namespace SpreaderToolbox.DependencyServices.StateServiceInterface
{
    public interface IDiaryStateService
    {
        public DiaryState diaryState { get; set; }
        public EasymixState easymixState { get; set; }
        public EasycheckState easycheckState { get; set; }

        /// <summary>
        /// Yields carousel items asynchronously, so callers consume them with await foreach. By
        /// default items are not selectable, recent info is visible and details are hidden.
        /// </summary>
        IAsyncEnumerable<
            DiaryCarouselItem
        > ConvertDiaryListToCarouselList(
            bool isSelectable = false,
            bool isRecentInfoVisible = true,
            bool isDetailsVisible = false
        );

        SpreadSetting CalculateSpreadSetting();

        /// <summary>
        /// When no mobile test kit values are passed, the parameter stays null.
        /// </summary>
        public void InitializeEasyCheckState(
            List<MobileTestKitValues> mobileTestKitValues = null
        );

        public void ClearEasyCheckState();

        /// <summary>
        /// When no Diary is passed, d stays null.
        /// </summary>
        public Task InitializeDiaryState(Diary d = null);

        public void CleanDiaryState();

        public void CreateDiary();

        public void UpdateDiary(Diary d);

        public Task InitializeDataForDiary();

        public void SetMaterialFavorite(
            MaterialFavorite materialFavorite
        );

        public void SetDisc(Disc disc);

        public void AddEasyMixItem(
            AppFilterElement appFilterElement
        );

        public void DeleteEasyMixItem(
            AppFilterElement appFilterElement
        );

        /// <summary>
        /// By default no master element is given and withPostInit is true.
        /// </summary>
        public void InitializeEasymix(AppFilterElement master = null, bool withPostInit = true);

        public void ClearEasymixState();

        public void SaveMaterialFavoriteForEasyMix();
    }
}
