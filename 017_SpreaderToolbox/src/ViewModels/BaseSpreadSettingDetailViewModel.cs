/*
 * Base for screens that show one spread setting of a diary. On navigation, Init first picks the
 * diary: the one named by the diary_id parameter, or else the diary in DiaryStateService. It then
 * picks the setting: the initial one, one test kit test's setting by id, or the latest. Assigning
 * Diary maps it into DiaryModel, and assigning SpreadSetting calls SpreadSettingChanged; both
 * hooks are virtual. If either lookup yields null, a warning dialog is shown and Close leaves the
 * page.
 */
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Nito.AsyncEx;
using Prism.Navigation;
using Microsoft.Extensions.Logging;
using Prism.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Models.DiaryModels;
using SpreaderToolbox.Extensions;
using DiaryModel = SpreaderToolbox.Models.DiaryModels.DiaryModel;

namespace SpreaderToolbox.ViewModels
{
    public class BaseSpreadSettingDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Keys shared by CreateNavigationParameters and Init. The value "initial" selects
        /// Diary.initialSpreadSetting.
        /// </summary>
        private const string DIARY_ID = "diary_id";
        private const string SETTING_ID = "setting_id";
        private const string INITIAL_SPREAD_SETTING_ID = "initial";

        private SpreadSetting? spreadSetting;
        private Diary? diary;
        private DiaryModel? _diaryModel;
        private readonly IMapper _mapper;

        /// <summary>
        /// Builds the parameters Init reads. isInitialSpreadSetting wins over mobileTestKitId:
        /// ("d1", "k7", true) yields diary_id=d1 and setting_id=initial. With neither, setting_id
        /// is left out and Init loads the latest setting.
        /// </summary>
        public static NavigationParameters CreateNavigationParameters(
            string? diaryId = null,
            string? mobileTestKitId = null,
            bool isInitialSpreadSetting = false
        )
        {
            var parameters = new NavigationParameters();

            if (diaryId != null)
            {
                parameters.Add(DIARY_ID, diaryId);
            }


            if (isInitialSpreadSetting)
            {
                parameters.Add(SETTING_ID, INITIAL_SPREAD_SETTING_ID);
            }
            else if (mobileTestKitId != null)
            {
                parameters.Add(SETTING_ID, mobileTestKitId);
            }

            return parameters;
        }

        public SpreadSetting? SpreadSetting
        {
            get => spreadSetting;
            set
            {
                if (SetProperty(ref spreadSetting, value))
                {
                    SpreadSettingChanged();
                }
            }
        }

        public Diary? Diary
        {
            get => diary;
            set
            {
                if (SetProperty(ref diary, value))
                {
                    DiaryChanged();
                }
            }
        }

        public DiaryModel? DiaryModel
        {
            get => _diaryModel;
            set => SetProperty(ref _diaryModel, value);
        }

        public int? HistoryIndex { get; private set; }

        protected ILogger<BaseSpreadSettingDetailViewModel> Logger { get; }

        protected IDiaryService DiaryService { get; }

        protected IDiaryStateService DiaryStateService { get; }

        public BaseSpreadSettingDetailViewModel(
            IDiaryService diaryService,
            IDiaryStateService diaryStateService,
            ILoggerFactory loggerFactory,
            IPageDialogService pageDialogService,
            INavigationStackService navigationStackService,
            IReportService reportService,
            IMapper mapper
        ) : base(pageDialogService, navigationStackService, reportService)
        {
            DiaryService = diaryService;
            DiaryStateService = diaryStateService;
            Logger = loggerFactory.CreateLogger(this);

            _mapper = mapper;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (!Init(parameters))
            {
                // Not awaited; the dialog and the navigation run after OnNavigatedTo has returned.
                ShowWarningAndExit().Ignore();
            }
        }

        protected virtual bool Init(INavigationParameters parameters)
        {
            var diary = DiaryStateService.diaryState?.diary;

            // An explicit diary id replaces the state service's diary, even when that lookup
            // returns null.
            if (parameters.ContainsKey(DIARY_ID))
            {
                var diaryId = (string)parameters[DIARY_ID]!;
                Logger.LogDebug("loading diary for given id {diaryId}", diaryId);

                diary = DiaryService.GetDiary(diaryId);
            }

            if (diary == null)
            {
                Logger.LogWarning("the current diary is null");
                return false;
            }

            // Diary must be set before any Load* call, since those read the property. Setting it
            // also updates DiaryModel.
            Diary = diary;

            SpreadSetting? spreadSetting;

            if (parameters.ContainsKey(SETTING_ID))
            {
                var settingId = (string)parameters[SETTING_ID]!;

                // An empty or whitespace id is treated the same as "initial".
                spreadSetting = string.IsNullOrWhiteSpace(settingId)
                                || settingId == INITIAL_SPREAD_SETTING_ID
                                    ? LoadInitialSpreadSetting()
                                    : LoadSpreadSettingById(settingId);
            }
            else
            {
                spreadSetting = LoadLatestSpreadSetting();
            }

            if (spreadSetting == null)
            {
                Logger.LogWarning("the spread setting is null");
                return false;
            }

            // The Clone() result is stored rather than the instance the diary holds.
            SpreadSetting = spreadSetting.Clone();
            return true;
        }

        private SpreadSetting? LoadLatestSpreadSetting()
        {
            if (Diary == null)
            {
                return null;
            }

            Logger.LogDebug("loading latest spread setting");

            // A null or empty test list falls back to the initial setting; otherwise the last
            // test's setting counts as the latest.
            if (Diary.mobileTestKitTests?.Count > 0)
            {
                return Diary.mobileTestKitTests.Last().SpreadSetting;
            }

            return LoadInitialSpreadSetting();
        }

        private SpreadSetting? LoadSpreadSettingById(string id)
        {
            if (Diary == null)
            {
                return null;
            }

            Logger.LogDebug(
                "loading mobile test kit with id {testKitId} for diary {diaryId}",
                id,
                Diary!.id
            );
            // If nothing matches, element stays null, null is returned and Init shows the warning.
            // With tests [a, b, c] and b's id, HistoryIndex becomes 1. HistoryIndex is set only on
            // this path.
            var element = Diary.mobileTestKitTests.FirstOrDefault(h => h.id == id);

            HistoryIndex = Diary.mobileTestKitTests.IndexOf(element);

            Logger.LogDebug("HistoryIndex is {historyIndex}", HistoryIndex);

            return element?.SpreadSetting;
        }

        private SpreadSetting? LoadInitialSpreadSetting()
        {
            if (Diary == null)
            {
                return null;
            }

            Logger.LogDebug("loading initial spread setting");

            return Diary.initialSpreadSetting;
        }

        private async Task ShowWarningAndExit()
        {
            // ConfigureAwait(true) resumes on the captured context before Close navigates.
            await pageDialogService.DisplayAlertAsync(
                                       Resx.AppResources.DisplayAlertError,
                                       Resx.AppResources.SpreadSettingPageNoData,
                                       Resx.AppResources.DisplayAlertOk
                                   )
                                   .ConfigureAwait(true);

            await Close().ConfigureAwait(false);
        }

        /// <summary>
        /// Virtual so subclasses can leave the page differently; the default pops the navigation
        /// stack.
        /// </summary>
        protected virtual Task Close() => NavigateBack();

        protected virtual void SpreadSettingChanged() =>
            Logger.LogDebug(
                "spread setting changed to {settingId}",
                SpreadSetting?.id ?? "null"
            );

        protected virtual void DiaryChanged()
        {
            // Runs from the Diary setter only when the value changed, so DiaryModel follows Diary.
            DiaryModel = _mapper.Map<DiaryModel>(diary);

            Logger.LogDebug("diary changed to {diaryId}", Diary?.id ?? "null");
        }
    }
}
