/*
 * Lists the diaries of the current machine profile as carousel items and starts an optimization on
 * the one the user picks. OnProfileAcquired fills DiaryItems with the diaries whose profile id
 * matches, then sorts them by the stored filter option. The search field re-filters the same
 * source by text and re-sorts it the same way. OptimizationCommand loads the diary at CurrentIndex
 * into the diary state service, stores its argument in the navigation parameters and routes to the
 * spread settings page or the calibration aid. The calibration aid route first shows an info
 * dialog unless a preference says to skip it.
 */
using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Commands;
using Selviria.IoM.UIFramework.Converters;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.Services;
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Navigation;
using Prism.Services;
using SkiaSharp;
using SpreaderToolbox.CalibrationAid.Resx;
using SpreaderToolbox.CalibrationAid.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Extensions;
using SpreaderToolbox.Models.DiaryModels;
using SpreaderToolbox.Models.UI.CustomListItems;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Services.System;
using SpreaderToolbox.Spreading;
using SpreaderToolbox.Synchronization;
using SpreaderToolbox.Synchronization.Locking;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SpreaderToolbox.ViewModels.OptimizationFolder
{
    public class ChooseOptimizationPageViewModel : BaseMachineProfileLockViewModel
    {
        private readonly IDiaryStateService _diaryStateService;
        private readonly IPermissionService _permissionService;
        private readonly IPreferences _preferences;
        private readonly ICalibrationAidService _calibrationAidService;
        private readonly IOverlayService _dialogService;
        /// <summary>
        /// Info dialog built once in the constructor. Both of its buttons go on to the calibration
        /// aid, which is optimization argument 2.
        /// </summary>
        private readonly IOverlayViewModel _dialogModel;
        private readonly ICalibrationAidNavigationService _calibrationAidNavigationService;
        private readonly IDiaryService _diaryService;
        private readonly IHistoryElementSynchronizationService _historyElementSynchronizationService;
        private readonly ISpreadingProcessService _spreadingProcessService;
        private readonly Microsoft.Extensions.Logging.ILogger _logger;

        public ChooseOptimizationPageViewModel(IPageDialogService pageDialogService,
                                       INavigationStackService navigationStackService,
                                       IDiaryStateService diaryStateService,
                                       IDiaryService diaryService,
                                       IPropertyService propertyService,
                                       IMachineProfileRepository machineProfileRepository,
                                       IPermissionService permissionService,
                                       ILockManager lockManager,
                                       IPreferences preferences,
                                       IReportService reportService,
                                       ICalibrationAidService calibrationAidService,
                                       IOverlayService dialogService,
                                       ICalibrationAidNavigationService calibrationAidNavigationService,
                                       IHistoryElementSynchronizationService historyElementSynchronizationService,
                                       ISpreadingProcessService spreadingProcessService,
                                       ILoggerFactory loggerFactory)
            : base(pageDialogService, navigationStackService, machineProfileRepository, propertyService, lockManager, reportService)
        {
            _diaryStateService = diaryStateService;
            _diaryService = diaryService;
            _permissionService = permissionService;
            _preferences = preferences;
            _calibrationAidService = calibrationAidService;
            _dialogService = dialogService;
            _calibrationAidNavigationService = calibrationAidNavigationService;
            _historyElementSynchronizationService = historyElementSynchronizationService;
            _spreadingProcessService = spreadingProcessService;
            _logger = loggerFactory.CreateLogger(this);
            // Clears the diary state before OptimizationCommand sets a new one. This step is
            // skipped when no state service is supplied.
            if (diaryStateService != null)
            {
                diaryStateService.CleanDiaryState();
            }

            // Three flags, one per sort mode: index 0 sorts by creation date, 1 by last use and 2
            // by material name. When nothing is stored, the default selects last use.
            FilterOptions = propertyService.LoadDiaryFilter() ?? new bool[] { false, true, false };
            SortFilterTappedCommand = new AsyncRelayCommand<int>(SortDiaries);

            // The primary button continues to the calibration aid without touching preferences.
            var nextCommand = new OverlayCommand(async _ => await OptimizationCommand.ExecuteAsync(2));
            var dontShowNextCommand = new OverlayCommand(async dontShow =>
            {
                // The value comes from secondaryButtonCommandParameter, which is set to true
                // below, so pressing this button always stores the flag.
                if ((bool)dontShow)
                {
                    // HandleShowDialog reads the same key, so once this is true the dialog is
                    // bypassed and argument 2 runs directly.
                    _preferences.Set("PREF_KEYS_DONT_SHOW_AGAIN_CALIBRATION_AID_INFO_DIALOG", true);
                }
                await OptimizationCommand.ExecuteAsync(2);
            });

            _dialogModel = new DefaultDialogViewModel(
                title: TranslationLoader.LoadCalibrationAidTranslation("CalibrationAidInfoDialogTitle"),
                message: TranslationLoader.LoadCalibrationAidTranslation("CalibrationAidInfoDialogContent"),
                primaryButtonText: AppResources.DisplayAlertOk,
                primaryButtonCommand: nextCommand,
                secondaryButtonText: TranslationLoader.LoadCalibrationAidTranslation("DontShowAgain"),
                secondaryButtonCommand: dontShowNextCommand,
                secondaryButtonCommandParameter: true);
        }

        public string PageTitle => AppResources.Optimiztext;

        /// <summary>
        /// The list of all current diaries rendered to the UI
        /// </summary>
        private IReadOnlyList<DiaryCarouselItem> _diaryItems = new List<DiaryCarouselItem>();

        public IReadOnlyList<DiaryCarouselItem> DiaryItems
        {
            get => _diaryItems;
            set => SetProperty(ref _diaryItems, value);
        }

        /// <summary>
        /// Position in DiaryItems of the selected carousel item. OptimizationCommand reads it to
        /// pick the diary.
        /// </summary>
        public int CurrentIndex { get; set; }

        private bool _sortBoxIsVisible;

        public bool SortBoxIsVisible
        {
            get => _sortBoxIsVisible;
            set => SetProperty(ref _sortBoxIsVisible, value);
        }
        /// <summary>
        /// After SortDiaries this holds exactly one true entry, at the index of the active sort.
        /// </summary>
        private bool[] _filterOptions;

        public bool[] FilterOptions
        {
            get => _filterOptions;
            set => SetProperty(ref _filterOptions, value);
        }

        private bool _searchFieldIsVisible;

        public bool SearchFieldIsVisible
        {
            get => _searchFieldIsVisible;
            set => SetProperty(ref _searchFieldIsVisible, value);
        }

        private string _searchInputField;

        public string SearchInputField
        {
            get => _searchInputField;
            set
            {
                SetProperty(ref _searchInputField, value);
                // A null value skips the search. An empty string still runs it and matches every
                // diary of the current profile, because Contains with an empty string is true.
                if (value is not null)
                {
                    HandleInputSearch(value);
                }
            }
        }

        public ImageSource LeftImageSource => Icons.ARROW_LEFT.ToIconFont("UIFrameworkIcons");

        public ImageSource easycheckSource => ImageSource.FromResource("SpreaderToolbox.Resources.ButtonIcons.icon_easycheck_gross.png");

        public ImageSource mobileTestKitSource => ImageSource.FromResource("SpreaderToolbox.Resources.ButtonIcons.icon_gruppe.png");

        public ImageSource calibrationAidSource => ImageSource.FromResource("SpreaderToolbox.Resources.ButtonIcons.icon_abdrehprobe_gross.png");

        public ImageSource RightImageSource => Xamarin.Forms.ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_liste.png");

        /// <summary>
        /// This getter and the command getters below build a new command object on each read.
        /// </summary>
        public ICommand LeftImageCommand => new AsyncRelayCommand(NavigateBack);

        public ICommand RightImageCommand => new RelayCommand(() =>
        {
            SortBoxIsVisible = !SortBoxIsVisible;
        });

        public ICommand SearchFieldTappedCommand => new RelayCommand(() =>
        {
            SearchFieldIsVisible = !SearchFieldIsVisible;
        });

        public ICommand SortFilterTappedCommand { get; }

        /// <summary>
        /// Replaces FilterOptions with a single true flag at index, reorders DiaryItems into a new
        /// list so the binding updates, then stores the flags. The index must be 0 to 2; any other
        /// value throws on the array write before anything is sorted.
        /// </summary>
        private async Task SortDiaries(int index)
        {
            var options = new bool[3];
            options[index] = true;
            FilterOptions = options;
            switch (index)
            {
                case 0:
                    {
                        // Newest creation first. A null item yields a null key, and a descending
                        // sort puts null keys last.
                        DiaryItems = DiaryItems
                            .OrderByDescending(x => x?.DiaryModel.CreatedAt)
                            .ToList();
                        break;
                    }
                case 1:
                    {
                        // Most recently used first, with the same null handling as above.
                        DiaryItems = DiaryItems
                            .OrderByDescending(x => x?.DiaryModel.LastUsed)
                            .ToList();
                        break;
                    }
                case 2:
                    {
                        // Ascending by material name. A null key sorts before any name here.
                        DiaryItems = DiaryItems
                            .OrderBy(x => x?.DiaryModel.MaterialName)
                            .ToList();
                        break;
                    }
            }

            // Persists the flags so LoadDiaryFilter restores this sort when the page is next
            // created.
            await PropertyService.StoreDiaryFilter(FilterOptions);
        }

        /// <summary>
        /// The integer argument selects the route handled in NavigateAfterOptimization. Each read
        /// of this property returns a new command, including the reads made from the dialog buttons
        /// and from HandleShowDialog.
        /// </summary>
        public IAsyncRelayCommand<int> OptimizationCommand => new AsyncRelayCommand<int>(async i =>
        {
            // With no diaries listed there is nothing to select, so the command does nothing.
            if (DiaryItems == null || DiaryItems.Count == 0)
            {
                return;
            }

            var diary = DiaryItems[this.CurrentIndex].DiaryModel;
            if (diary is null)
            {
                // A carousel item without a diary model leaves the page instead of starting an
                // optimization.
                await NavigateBack();
                return;
            }

            // Fetches the diary again by its id through the diary service and makes it the current
            // diary state. That state is what the calibration aid route saves below.
            var loadedDiary = _diaryService.GetDiary(diary.DiaryId);
            await _diaryStateService.InitializeDiaryState(loadedDiary);
            // Resets any easy check state so the optimization starts without one.
            _diaryStateService.InitializeEasyCheckState(null);

            // Records the argument under "opti_args" in the inherited parameters before
            // navigating.
            parameters = NavigationParameterService.AddOrUpdateParameter(parameters, "opti_args", i);
            await NavigateAfterOptimization(i);
        });

        /// <summary>
        /// Argument 0 needs camera permission before opening the spread settings page. If
        /// permission is refused, an OK/Cancel alert is shown, and OK opens the app's system
        /// settings. Argument 1 opens the same page without asking for permission. Argument 2 hands
        /// the current diary to the calibration aid and navigates there. Any other value does
        /// nothing.
        /// </summary>
        private async Task NavigateAfterOptimization(int optimizationArgument)
        {
            switch (optimizationArgument)
            {
                case 0:
                    if (await _permissionService.RequestCameraPermission())
                    {
                        await NavigateTo("SpreadSettingPage").ConfigureAwait(true);
                    }
                    else if (await pageDialogService.DisplayAlertAsync(AppResources.Hint, AppResources.PermissionCameraMissingWarning, AppResources.DisplayAlertOk, AppResources.Cancel))
                    {
                        AppInfo.ShowSettingsUI();
                    }
                    break;
                case 1:
                    await NavigateTo("SpreadSettingPage").ConfigureAwait(true);
                    break;
                case 2:
                    // Uses the diary state set by InitializeDiaryState in OptimizationCommand, so
                    // this case needs that call to have run first.
                    _calibrationAidService.SaveDiary(_diaryStateService.diaryState.diary);
                    await _calibrationAidNavigationService.GoToCalibrationAid().ConfigureAwait(true);
                    break;
            }
        }

        private async void HandleInputSearch(string input)
        {
            // Description, search name and material type are matched, and a match only counts
            // when the diary belongs to the current machine profile. Matching ignores case.
            var inputEnumerable = _diaryStateService.ConvertDiaryListToCarouselList(false, true)
                .Where(item => (item?.DiaryModel?.TestDescription?.ToLowerInvariant().Contains(input.ToLowerInvariant()) == true
                                || item?.DiaryModel?.MaterialSearchName?.ToLowerInvariant().Contains(input.ToLowerInvariant()) == true
                                || item?.DiaryModel?.MaterialType?.ToLowerInvariant().Contains(input.ToLowerInvariant()) == true)
                                    && item?.DiaryModel?.MachineProfile?.Id?.Equals(this.CurrentMachineProfile.id) == true);

            // Replaces DiaryItems with the matches. For example, the input "urea" keeps a diary
            // whose material type is "UREA 46" and drops the ones that do not mention it.
            var inputList = await inputEnumerable.ToListAsync();
            DiaryItems = new List<DiaryCarouselItem>(inputList);
            // The first true flag gives the active sort, so the search results keep the order the
            // user picked.
            var index = FilterOptions.IndexOf(isSelected => isSelected);
            // Runs SortDiaries through the command's Execute, so the sort is started but not
            // awaited here.
            SortFilterTappedCommand.Execute(index);
        }

        protected async override Task OnProfileAcquired(MachineProfile profile)
        {
            var diaryEnumerable = _diaryStateService.ConvertDiaryListToCarouselList(false, true)
                .Where(item =>
                {
                    // Null carousel items are dropped from the list.
                    if (item is null)
                    {
                        return false;
                    }
                    // A missing profile or id yields null, and "is true" turns that into a
                    // non-match.
                    return item.DiaryModel.MachineProfile?.Id?.Equals(profile.id) is true;
                });

            var diaries = await diaryEnumerable.ToListAsync();
            DiaryItems = new List<DiaryCarouselItem>(diaries);

            // Applies the stored sort option to the freshly filtered list.
            var index = FilterOptions.IndexOf(isSelected => isSelected);
            await SortDiaries(index);
        }

        private async Task HandleShowDialog(IOverlayViewModel dialogViewModel)
        {
            // The preference defaults to false, so the dialog is shown until its secondary button
            // has been pressed once.
            if (_preferences.Get("PREF_KEYS_DONT_SHOW_AGAIN_CALIBRATION_AID_INFO_DIALOG", false))
            {
                await OptimizationCommand.ExecuteAsync(2);
                return;
            }
            await _dialogService.ShowOverlay(dialogViewModel);
        }

        /// <summary>
        /// Entry point for the calibration aid choice. It shows _dialogModel or skips straight to
        /// argument 2.
        /// </summary>
        public ICommand ShowDialogCommand => new AsyncRelayCommand(async () =>
        {
            await HandleShowDialog(_dialogModel);
        });
    }
}
