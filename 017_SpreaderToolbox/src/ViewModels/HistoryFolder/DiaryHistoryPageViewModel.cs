/*
 * Shows the diaries recorded for the currently selected machine profile as a list of headers. For
 * the diary at CurrentIndex it also shows the spread-setting history entries, each of which opens
 * the matching detail page. Construction starts Init, which builds DiaryItems newest first, loads
 * the settings for the current index and may move CurrentIndex to the diary held in the diary
 * state service. Every change of CurrentIndex reloads SettingHistoryItems through
 * OnPropertyChanged. Tapping an entry rebuilds the shared diary state before navigating, Cancel
 * clears that state before going home, and faults of the unawaited loads are sent as crash
 * reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Extensions;
using AutoMapper;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

using SpreaderToolbox.Resx;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies;
using Prism.Navigation;
using SpreaderToolbox.Models.UI;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using System.IO;
using SpreaderToolbox.Models.DiaryModels;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Services;

namespace SpreaderToolbox.ViewModels.HistoryFolder
{
    public class DiaryHistoryPageViewModel : BaseViewModel
    {
        private readonly IDiaryStateService diaryStateService;
        private readonly IMachineProfileRepository _machineProfileRepository;
        private readonly IPropertyService propertyService;
        private readonly IDiaryHistoryElementFactory diaryHistoryElementFactory;
        private readonly IDiaryService diaryService;
        private readonly IImageFactory imageFactory;
        private readonly IMapper _mapper;

        /// <summary>
        /// Index into DiaryItems of the diary whose settings are shown. It starts at 0, so the
        /// first load uses the most recently used diary.
        /// </summary>
        private int currentIndex;

        public DiaryHistoryPageViewModel(Prism.Services.IPageDialogService pageDialogService,
            INavigationStackService navigationStackService,
            IDiaryStateService diaryStateService,
            IMachineProfileRepository machineProfileRepository,
            IPropertyService propertyService,
            IDiaryHistoryElementFactory diaryHistoryElementFactory,
            IDiaryService diaryService,
            IImageFactory imageFactory,
            Core.Services.IReportService reportService,
            IMapper mapper) : base(pageDialogService, navigationStackService, reportService)
        {
            this.diaryStateService = diaryStateService;
            _machineProfileRepository = machineProfileRepository;
            this.propertyService = propertyService;
            this.diaryHistoryElementFactory = diaryHistoryElementFactory;
            this.diaryService = diaryService;
            this.imageFactory = imageFactory;
            _mapper = mapper;
            // Init runs without being awaited; only a faulted task reaches HandleInitFailure, so a
            // failure ends as a crash report rather than an unobserved exception.
            Init().ContinueWith(HandleInitFailure, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// A new AsyncCommand is created on each read of this property.
        /// </summary>
        public System.Windows.Input.ICommand LeftImageCommand => new AsyncCommand(this.Cancel);

        public ImageSource LeftImageSource => Icons.ARROW_LEFT.ToIconFont("UIFrameworkIcons");

        private bool itemsAvailable = true;
        public bool ItemsAvailable
        {
            get { return itemsAvailable; }
            set
            {
                SetProperty(ref itemsAvailable, value);
            }
        }

        public ImageSource IconSpreaderSource => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_streuer.png");

        public ImageSource IconSpreadVolumeSource => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_ausbringmenge.png");

        public ImageSource IconWorkingWidthSource => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_arbeitsbreite.png");

        public ImageSource IconNoteSource => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_vorgangsname.png");

        public string PageTitle => AppResources.History;

        private IList<DiarySmallHeaderViewModel> diaryItems = new List<DiarySmallHeaderViewModel>();
        public IList<DiarySmallHeaderViewModel> DiaryItems
        {
            get { return diaryItems; }
            set
            {
                SetProperty(ref diaryItems, value);
            }
        }
        private IList<SettingHistoryElement> settingHistoryItems = new List<SettingHistoryElement>();
        public IList<SettingHistoryElement> SettingHistoryItems
        {
            get { return settingHistoryItems; }
            set
            {
                SetProperty(ref settingHistoryItems, value);
            }
        }

        public int CurrentIndex
        {
            get { return currentIndex; }
            set
            {
                SetProperty(ref currentIndex, value);
            }
        }

        private async Task Init()
        {
            MachineProfile selectedMachineProfile = await this._machineProfileRepository.GetOneById(this.propertyService.LoadProfiles());
            // Keeps only diaries whose profile id equals the selected one. The null-conditional
            // chain compared with == true drops diaries without a profile or id, and when no
            // profile is found no diary matches, so the empty-list path follows. Sorting by
            // lastUsage descending puts the most recently used diary at index 0.
            this.DiaryItems = this.diaryService.GetDiaries().Where(
                   d => d.machineProfile?.id?.Equals(selectedMachineProfile?.id) == true
               ).OrderByDescending(a => a.lastUsage)
            .Select(d => new DiarySmallHeaderViewModel(this.imageFactory, d, this._mapper.Map<DiaryModel>(d))).ToList();

            // An empty list shows a hint and leaves the page, skipping the rest of Init.
            this.ItemsAvailable = this.DiaryItems.Count > 0;
            if (!this.ItemsAvailable)
            {
                await this.pageDialogService.DisplayAlertAsync(AppResources.Hint, AppResources.HistoryNoData, AppResources.DisplayAlertOk);
                await NavigateHome();
                return;

            }
            // Loads the settings for index 0 before any reselection, so a page opened without
            // diary state shows the newest diary.
            await this.LoadSpreadSettingsOfDiary();
            if (this.diaryStateService.diaryState is not null)
            {
                // After a one-second wait, the diary whose id matches the diary state's diary is
                // looked up.
                await Task.Delay(TimeSpan.FromSeconds(1));
                var currentDiary = DiaryItems.FirstOrDefault(x => x?.Diary?.id?.Equals(this.diaryStateService.diaryState?.diary?.id) == true);
                int index = DiaryItems.IndexOf(currentDiary);
                // IndexOf returns -1 when nothing matched (currentDiary is null), which Math.Max
                // turns into 0. A match at position 2 sets CurrentIndex to 2, and the resulting
                // property change reloads that diary's settings.
                this.CurrentIndex = Math.Max(index, 0);
            }
        }

        private void HandleInitFailure(Task task)
        {
            // Every inner exception of the AggregateException is sent as a crash report and marked
            // handled, so Handle does not rethrow.
            task.Exception?.Handle(exception =>
            {
                this.ReportService.SendCrashReport(exception);
                return true;
            });
        }

        private Task Cancel()
        {
            // The easy-check and diary state are cleared only when a diary state exists; home
            // navigation happens in either case.
            if (diaryStateService.diaryState is not null)
            {
                diaryStateService.ClearEasyCheckState();
                diaryStateService.CleanDiaryState();
            }
            return NavigateHome();
        }

        private async Task LoadSpreadSettingsOfDiary()
        {
            // An out-of-range index, including any index into an empty list, leaves the current
            // items unchanged.
            if (CurrentIndex < 0 || CurrentIndex >= DiaryItems.Count)
            {
                return;
            }
            var diaryCarouselItem = DiaryItems[CurrentIndex];
            // A missing item, diary or initial spread setting is treated like an empty history:
            // hint, then home.
            if (diaryCarouselItem?.Diary?.initialSpreadSetting == null)
            {
                await this.pageDialogService.DisplayAlertAsync(AppResources.Hint, AppResources.HistoryNoData, AppResources.DisplayAlertOk);
                await NavigateHome();
                return;
            }
            // The factory receives NavigateToSettingPage as the action behind each element, which
            // ties taps on entries to navigation.
            this.SettingHistoryItems = diaryHistoryElementFactory.Create(diaryCarouselItem.Diary, this.NavigateToSettingPage).ToList();

        }

        private async Task NavigateToSettingPage(SettingHistoryElement settingElement)
        {
            if (CurrentIndex < 0 || CurrentIndex >= DiaryItems.Count)
            {
                return;
            }
            var diaryCarouselItem = DiaryItems[CurrentIndex];
            // Any earlier diary state is discarded before InitializeDiaryState, so the detail page
            // sees only the selected diary.
            if (diaryStateService.diaryState is not null)
            {
                diaryStateService.CleanDiaryState();
            }
            if (diaryCarouselItem == null)
            {
                return;
            }
            await this.diaryStateService.InitializeDiaryState(diaryCarouselItem.Diary);
            // Cases are tested in order. ArgusXtSettingHistoryElement entries go to their own page
            // with the diary id as query, and initial settings go to SpreadSettingPage flagged as
            // initial. All other entries are looked up among the diary's mobile test kit tests by
            // Id.
            switch (settingElement)
            {
                case ArgusXtSettingHistoryElement:
                    await NavigateTo("ArgusXTSpreadSettingsPage", new NavigationParameters($"diary_id={diaryCarouselItem.Diary.id}"), false).ConfigureAwait(false);
                    break;
                case InitialSpreadSettingHistoryElement: // initial
                    await NavigateTo("SpreadSettingPage", BaseSpreadSettingDetailViewModel.CreateNavigationParameters(diaryCarouselItem.Diary.id, null, isInitialSpreadSetting: true), false).ConfigureAwait(false);
                    break;
                default:
                    // First throws InvalidOperationException when no test has the element's Id.
                    HistoryElement mobileTestkitTest = diaryCarouselItem.Diary.mobileTestKitTests.First(h => h.id == settingElement.Id);
                    NavigationParameters navigationParameter = BaseSpreadSettingDetailViewModel.CreateNavigationParameters(diaryCarouselItem.Diary.id, settingElement.Id);
                    // A test with values goes to TrichterPage after the easy-check state is
                    // rebuilt from those values; a test whose value list is empty or null opens
                    // SpreadSettingPage.
                    if (mobileTestkitTest.MobileTestkitValues?.Count > 0)
                    {
                        if (diaryStateService.easycheckState is not null)
                        {
                            diaryStateService.easycheckState = null;
                        }
                        diaryStateService.InitializeEasyCheckState(mobileTestkitTest.MobileTestkitValues);
                        await this.NavigateTo("TrichterPage", navigationParameter, false).ConfigureAwait(false);

                    }
                    else
                    {
                        await this.NavigateTo("SpreadSettingPage", navigationParameter, false).ConfigureAwait(false);
                    }
                    break;
            }
        }

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);
            // Any change of CurrentIndex reloads the history entries; faults go to the same
            // crash-report handler as Init.
            if (args.PropertyName == nameof(CurrentIndex))
            {
                LoadSpreadSettingsOfDiary().ContinueWith(HandleInitFailure, TaskContinuationOptions.OnlyOnFaulted);
            }
        }

    }
}
