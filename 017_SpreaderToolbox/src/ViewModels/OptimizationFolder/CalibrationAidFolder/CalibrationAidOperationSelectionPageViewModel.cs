/*
 * Lets the user pick one diary of the current machine profile as the basis of a calibration aid
 * run. Once the base class reports an acquired machine profile, the diaries are loaded one time
 * into a carousel, newest first, with the diary already stored in the calibration aid service
 * preselected and scrolled into view. Tapping a carousel item keeps the selection exclusive and
 * updates the flag that the Next command observes. Next fetches the chosen diary, stores it in the
 * calibration aid service and moves on, and cancel clears all calibration aid values after
 * confirmation.
 */
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.Services;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using CommunityToolkit.Mvvm.Input;
using Prism.Commands;
using Prism.Services;
using SpreaderToolbox.CalibrationAid.Resx;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Models.UI.CustomListItems;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Synchronization.Locking;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using SpreaderToolbox.ViewModels.OptimizationFolder.CalibrationAidFolder.BottomSheets;

namespace SpreaderToolbox.ViewModels.OptimizationFolder.CalibrationAidFolder
{
    public class CalibrationAidOperationSelectionPageViewModel : BaseMachineProfileLockViewModel
    {
        readonly IDiaryStateService diaryStateService;
        readonly IDiaryService _diaryService;
        readonly IOverlayService _overlayService;

        private readonly ICalibrationAidService calibrationAidService;
        /// <summary>
        /// One bottom sheet instance for every carousel item; ShowBottomSheetCommand swaps in the
        /// tapped diary before showing it.
        /// </summary>
        readonly IBottomSheetViewModel dairyDetailsBottomSheetItem;

        /// <summary>
        /// Guards OnProfileAcquired so that a repeated profile acquisition does not rebuild the
        /// carousel and reset the selection.
        /// </summary>
        private bool isInitialized;


        public ImageSource LeftImageSource => Icons.ARROW_LEFT.ToIconFont("UIFrameworkIcons");
        public ImageSource RightImageSource => Icons.CLOSE.ToIconFont("UIFrameworkIcons");

        public string PageTitle { get; set; }

        private bool buttonContinueEnabled;

        public ICommand LeftImageCommand { get; set; }
        public ICommand RightImageCommand { get; set; }
        public ICommand NextButtonCommand { get; set; }
        public ICommand ShowBottomSheetCommand { get; set; }
        /// <summary>
        /// The Next command observes this property, so each change makes its CanExecute run
        /// CanContinue again.
        /// </summary>
        public bool ButtonContinueEnabled
        {
            get => buttonContinueEnabled;
            set
            {
                SetProperty(ref buttonContinueEnabled, value);
            }
        }

        public IStepIndicatorViewModel StepperModel { get; }

        private ObservableCollection<DiaryCarouselItem> diaryItems;
        public ObservableCollection<DiaryCarouselItem> DiaryItems
        {
            get => diaryItems;
            set => SetProperty(ref diaryItems, value);
        }

        private int currentIndex;
        public int CurrentIndex
        {
            get => currentIndex;
            set => SetProperty(ref currentIndex, value);
        }

        public CalibrationAidOperationSelectionPageViewModel(
            IPageDialogService pageDialogService,
            ICalibrationAidService calibrationAidService,
            INavigationStackService navigationStackService,
            IPropertyService propertyService,
            IMachineProfileRepository machineProfileRepository,
            IDiaryStateService diaryStateService,
            IDiaryService diaryService,
            ILockManager lockManager,
            IOverlayService overlayService,
            IReportService reportService) : base(pageDialogService, navigationStackService, machineProfileRepository, propertyService, lockManager, reportService)
        {
            this.diaryStateService = diaryStateService;
            _diaryService = diaryService;
            _overlayService = overlayService;
            this.calibrationAidService = calibrationAidService;

            StepperModel = new StepIndicatorViewModel(TranslationLoader.LoadCalibrationAidTranslation("SelectSpreadOperation"), 6, 1);
            PageTitle = TranslationLoader.LoadCalibrationAidTranslation("CalibrationAid");

            dairyDetailsBottomSheetItem = new DairyDetailsBottomSheetViewModel();

            InitializeCommands();
        }

        private void InitializeCommands()
        {
            // The command parameter is a diary id; the diary is looked up fresh on each tap and
            // assigned to the shared sheet before it is shown.
            ShowBottomSheetCommand = new AsyncRelayCommand<string>(async (diaryId) =>
            {
                var diary = _diaryService.GetDiary(diaryId);
                ((DairyDetailsBottomSheetViewModel)dairyDetailsBottomSheetItem).Diary = diary;
                await _overlayService.ShowOverlay(dairyDetailsBottomSheetItem);
            });

            LeftImageCommand = new Command(async () =>
            {
                await NavigateBack();
            });

            RightImageCommand = new Command(async () =>
            {
                await Cancel();
            });

            NextButtonCommand = new DelegateCommand(async () =>
            {
                await Continue();
            }, CanContinue).ObservesProperty(() => ButtonContinueEnabled);
        }

        /// <summary>
        /// The diary filter needs CurrentMachineProfile, so loading waits for this callback instead
        /// of running in the constructor.
        /// </summary>
        protected override Task OnProfileAcquired(MachineProfile profile)
        {
            if (!isInitialized)
            {
                LoadDiaryItems();
                isInitialized = true;
            }
            return Task.CompletedTask;
        }

        private async void LoadDiaryItems()
        {
            // Null entries and diaries of other machine profiles are dropped, and the rest are
            // ordered by creation time with the newest first.
            var diaryItems = diaryStateService.ConvertDiaryListToCarouselList(isSelectable: true, isDetailsVisible: true)
                            .Where(x => x?.DiaryModel.MachineProfile.Id.Equals(CurrentMachineProfile.id) ?? false)
                            .OrderByDescending(x => x.DiaryModel.CreatedAt);
            DiaryItems = new ObservableCollection<DiaryCarouselItem>();

            // The diary saved by an earlier visit, or null on a first visit, which leaves every
            // item unselected.
            var selectedDiary = calibrationAidService.GetDiary();

            await foreach (var diaryItem in diaryItems)
            {
                diaryItem.DiarySelectionCommand = new Command<string>(DiarySelection);
                diaryItem.DiaryDetailsCommand = ShowBottomSheetCommand;
                DiaryItems.Add(diaryItem);
                // Only the item whose id matches the stored diary is marked selected; CurrentIndex
                // then moves the carousel to it, for example to 2 when it is the third newest.
                diaryItem.IsSelected = selectedDiary != null && selectedDiary.id.Equals(diaryItem.DiaryId);
                if (diaryItem.IsSelected)
                {
                    CurrentIndex = DiaryItems.IndexOf(diaryItem);
                    RaisePropertyChanged(nameof(CurrentIndex));
                }
            }
        }

        private async Task Cancel()
        {
            if (await pageDialogService.DisplayAlertAsync(TranslationLoader.LoadCalibrationAidTranslation("CancelProcess"), TranslationLoader.LoadCalibrationAidTranslation("CalibrationAidCancelProcessDialogMessage"), AppResources.DisplayAlertYes, AppResources.DisplayAlertNo))
            {
                calibrationAidService.ClearAllValues();
                await NavigateTo("ChooseOptimizationPage", null, true);
            }
        }

        /// <summary>
        /// Called after the tapped item has already toggled its own IsSelected. First requires an
        /// item with this guid to exist.
        /// </summary>
        public void DiarySelection(string guid)
        {
            var selected = DiaryItems.First(diaryItem => diaryItem.DiaryModel.DiaryGuid.Equals(guid)).IsSelected;

            // Deselecting an item leaves the others as they are. Selecting C while B is selected
            // clears B, leaving only C selected.
            if (!string.IsNullOrEmpty(guid) && selected)
            {
                foreach (var di in DiaryItems)
                {
                    if (!di.DiaryModel.DiaryGuid.Equals(guid))
                    {
                        di.IsSelected = false;
                    }
                }
            }

            // Recomputed after every tap: deselecting the only selected item disables Next.
            ButtonContinueEnabled = DiaryItems.Any(di => di.IsSelected);
        }

        private bool CanContinue()
        {
            // Returns false while DiaryItems is still null, before the profile has been acquired
            // and the items are loaded.
            return DiaryItems?.Any(di => di.IsSelected) ?? false;
        }

        private async Task Continue()
        {
            // Relies on CanContinue having allowed the command, so at least one selected item
            // exists for First to find.
            var diaryID = DiaryItems.First(d => d.IsSelected == true)?.DiaryModel.DiaryId;
            var diary = _diaryService.GetDiary(diaryID);
            calibrationAidService.SaveDiary(diary);
            await NavigateTo("CalibrationAidFurtherInformationPage");
        }
    }
}
