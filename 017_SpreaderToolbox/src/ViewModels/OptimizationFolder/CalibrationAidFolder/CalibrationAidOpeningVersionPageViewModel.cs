/*
 * Drives the opening-version step of the calibration aid, where the user picks slide opening or
 * sideshift opening through two mutually exclusive radio items. The constructor builds the
 * stepper, the two info bottom sheets and the section header, then loads the texts, then creates
 * the commands, and only then builds the radio items, which reuse those texts and commands. The
 * starting choice depends on the diary's machine type and, for the three listed types, on a value
 * saved earlier in the calibration aid service. Continue writes the choice back to that service,
 * while the back, stepper and cancel paths clear stored step values before navigating.
 */
using CommunityToolkit.Mvvm.Input;
using SpreaderToolbox.Core.Interfaces;
using Selviria.IoM.UIFramework.Services;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.CheckboxAndRadio;
using Xamarin.Forms;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using SpreaderToolbox.CalibrationAid.Resx;
using SpreaderToolbox.ViewModels.OptimizationFolder.CalibrationAidFolder.BottomSheets;
using Selviria.IoM.UIFramework.ViewModels.Section;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Core.Services;

namespace SpreaderToolbox.ViewModels.OptimizationFolder.CalibrationAidFolder
{
    public class CalibrationAidOpeningVersionPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Shared calibration aid state: it supplies the diary and the saved opening version, takes
        /// the new choice, and clears step values on the way back or out.
        /// </summary>
        private readonly ICalibrationAidService calibrationAidService;
        readonly IOverlayService _overlayService;

        /// <summary>
        /// Created once in the constructor and reused on every info-icon tap, so each radio item
        /// always opens the same sheet instance.
        /// </summary>
        readonly IBottomSheetViewModel sideshiftOpeningBottomSheetItem;
        readonly IBottomSheetViewModel slideOpeningBottomSheetItem;

        public string PageTitle { get; set; }
        public string ContinueButtonText { get; set; }
        public string SlideOpeningText { get; set; }
        public string SideshiftOpeningText { get; set; }
        public string SideshiftOpeningNotAvailableMessageText { get; set; }
        public IStepIndicatorViewModel StepperModel { get; }
        public ImageSource LeftImageSource => Icons.ARROW_LEFT.ToIconFont("UIFrameworkIcons");
        public ImageSource RightImageSource => Icons.CLOSE.ToIconFont("UIFrameworkIcons");
        public ImageSource InfoIconImageSource => Icons.INFO.ToIconFont("UIFrameworkIcons");
        public ImageSource ErrorTriangleImageSource => Icons.ERROR_TRIANGLE.ToIconFont("UIFrameworkIcons", Colors.Error, 24);
        public ICommand LeftImageCommand { get; set; }
        public ICommand RightImageCommand { get; set; }
        public ICommand ContinueButtonCommand { get; set; }
        /// <summary>
        /// Only set to true in the branch for the three listed machine types; elsewhere it stays
        /// false, so the sideshift radio item is built disabled.
        /// </summary>
        public bool IsSideshiftOpeningAvailable { get; set; }
        private bool isSlideOpeningSelected;
        /// <summary>
        /// Single source of the chosen version: true means slide opening, false means sideshift.
        /// SaveAndContinue persists exactly this value.
        /// </summary>
        public bool IsSlideOpeningSelected
        {
            get => isSlideOpeningSelected;
            set
            {
                SetProperty(ref isSlideOpeningSelected, value);
            }
        }

        public ICommand ShowSlideOpeningBottomSheetCommand { get; set; }
        public ICommand ShowSideshiftOpeningBottomSheetCommand { get; set; }
        public IRadioViewModel SlideOpeningViewModel { get; set; }
        public IRadioViewModel SideshiftOpeningViewModel { get; set; }
        public SectionHeaderCellViewModel SectionHeaderViewModel { get; private set; }

        public CalibrationAidOpeningVersionPageViewModel(
            IPageDialogService pageDialogService,
            INavigationStackService navigationStackService,
            ICalibrationAidService calibrationAidService,
            IOverlayService overlayService,
            IReportService reportService) : base(pageDialogService, navigationStackService, reportService)
        {
            this.calibrationAidService = calibrationAidService;
            _overlayService = overlayService;

            StepperModel = new StepIndicatorViewModel(TranslationLoader.LoadCalibrationAidTranslation("EnterOpeningVersion"), 5, 2);
            sideshiftOpeningBottomSheetItem = new SideshiftOpeningBottomSheetViewModel(TranslationLoader.LoadCalibrationAidTranslation("SideshiftTool"));
            slideOpeningBottomSheetItem = new SlideOpeningBottomSheetViewModel(TranslationLoader.LoadCalibrationAidTranslation("SlideOpening"));
            SectionHeaderViewModel = new SectionHeaderCellViewModel(TranslationLoader.LoadCalibrationAidTranslation("OpeningVersion").ToUpper())
            {
                HasDivider = true,
                HasTopSpacing = false
            };

            // The order matters: InitializeVariables reads the texts from InitializeLocales and
            // the bottom sheet commands from InitializeCommands, so calling it earlier would give
            // radio items with null labels and no info-icon command.
            InitializeLocales();
            InitializeCommands();
            InitializeVariables();
        }

        private void InitializeLocales()
        {
            PageTitle = TranslationLoader.LoadCalibrationAidTranslation("CalibrationAid");
            ContinueButtonText = AppResources.NextButton;
            SlideOpeningText = TranslationLoader.LoadCalibrationAidTranslation("SlideOpening");
            SideshiftOpeningText = TranslationLoader.LoadCalibrationAidTranslation("SideshiftTool");
            SideshiftOpeningNotAvailableMessageText = TranslationLoader.LoadCalibrationAidTranslation("CalibrationAidSideshiftOpeningNotAvailableMessage");
        }

        private void InitializeVariables()
        {
            var diary = calibrationAidService.GetDiary();
            // Any machine type other than the three listed gets slide opening preselected and
            // sideshift disabled, without reading a saved choice.
            if (diary.machineProfile.spreader.machineType != "ZAV"
                && diary.machineProfile.spreader.machineType != "ZAX"
                && diary.machineProfile.spreader.machineType != "ZAM")
            {
                IsSlideOpeningSelected = true;
                SlideOpeningViewModel = new RadioViewModel(SlideOpeningText, true, default, InfoIconImageSource)
                {
                    ToggleChangedCommand = new RelayCommand<IRadioViewModel>(OnRadioToggleChanged),
                    TrailingImageCommand = ShowSlideOpeningBottomSheetCommand
                };
                SideshiftOpeningViewModel = new RadioViewModel(SideshiftOpeningText, true, default, InfoIconImageSource)
                {
                    ToggleChangedCommand = new RelayCommand<IRadioViewModel>(OnRadioToggleChanged),
                    TrailingImageCommand = ShowSideshiftOpeningBottomSheetCommand,
                    IsEnabled = IsSideshiftOpeningAvailable
                };
            }
            else
            {
                IsSideshiftOpeningAvailable = true;
                // Nullable result: a previous pass through this step gives a value, and a first
                // visit gives none.
                var isSlideOpeningVersion = calibrationAidService.GetIsSlideOpeningVersion();
                SlideOpeningViewModel = new RadioViewModel(SlideOpeningText, true, default, InfoIconImageSource)
                {
                    ToggleChangedCommand = new RelayCommand<IRadioViewModel>(OnRadioToggleChanged),
                    TrailingImageCommand = ShowSlideOpeningBottomSheetCommand
                };
                SideshiftOpeningViewModel = new RadioViewModel(SideshiftOpeningText, true, default, InfoIconImageSource)
                {
                    ToggleChangedCommand = new RelayCommand<IRadioViewModel>(OnRadioToggleChanged),
                    TrailingImageCommand = ShowSideshiftOpeningBottomSheetCommand,
                    IsEnabled = IsSideshiftOpeningAvailable
                };

                // Restores an earlier choice, for example false after the user had saved
                // sideshift, and falls back to slide opening when nothing was saved.
                if (isSlideOpeningVersion.HasValue)
                {
                    IsSlideOpeningSelected = isSlideOpeningVersion.Value;
                }
                else
                {
                    IsSlideOpeningSelected = true;
                }
            }

            // Both radio items are synced from the flag here, so exactly one shows as selected
            // whichever branch ran.
            SlideOpeningViewModel.IsSelected = IsSlideOpeningSelected;
            SideshiftOpeningViewModel.IsSelected = !IsSlideOpeningSelected;
        }

        private void InitializeCommands()
        {
            // Each info-icon command only shows its prebuilt bottom sheet, and the radio items
            // receive it as their trailing image command.
            ShowSideshiftOpeningBottomSheetCommand = new AsyncRelayCommand(async () =>
            {
                await _overlayService.ShowOverlay(sideshiftOpeningBottomSheetItem);
            });

            ShowSlideOpeningBottomSheetCommand = new AsyncRelayCommand(async () =>
            {
                await _overlayService.ShowOverlay(slideOpeningBottomSheetItem);
            });

            LeftImageCommand = new AsyncRelayCommand(async () =>
            {
                await ClearValuesAndNavigateBack();
            });

            RightImageCommand = new AsyncRelayCommand(async () =>
            {
                await Cancel();
            });

            // Tapping a stepper dot passes its step number to StepperDotTapped.
            StepperModel.ChangeCommand = new AsyncRelayCommand<int>(async (step) =>
            {
                await StepperDotTapped(step);
            });

            ContinueButtonCommand = new AsyncRelayCommand(async () =>
            {
                await SaveAndContinue();
            });
        }

        private async Task SaveAndContinue()
        {
            // The choice is stored before navigating, so the next page and a later return to this
            // page both see it.
            calibrationAidService.SaveOpeningVersion(IsSlideOpeningSelected);
            await NavigateTo("CalibrationAidSearchForTerminalPage");
        }

        private async Task Cancel()
        {
            // Nothing is cleared unless the user confirms with the Yes button; otherwise the page
            // stays as it is.
            if (await pageDialogService.DisplayAlertAsync(TranslationLoader.LoadCalibrationAidTranslation("CancelProcess"), TranslationLoader.LoadCalibrationAidTranslation("CalibrationAidCancelProcessDialogMessage"), AppResources.DisplayAlertYes, AppResources.DisplayAlertNo))
            {
                calibrationAidService.ClearAllValues();
                await NavigateTo("ChooseOptimizationPage", null, true);
            }
        }

        private async Task StepperDotTapped(int step)
        {
            switch (step)
            {
                // Jumping two steps back to operation selection clears the second and third step
                // values, so stale data from later steps is not carried along.
                case 1:
                    calibrationAidService.ClearSecondStepValues();
                    calibrationAidService.ClearThirdStepValues();
                    await NavigateTo("CalibrationAidOperationSelectionPage", null, true);
                    break;
                // Step 2 behaves like the back arrow; other steps, including this page's own dot,
                // do nothing.
                case 2:
                    await ClearValuesAndNavigateBack();
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Shared by the back arrow, stepper step 2 and the hardware back button, so every way back
        /// clears the third step values in the same way.
        /// </summary>
        private async Task ClearValuesAndNavigateBack()
        {
            calibrationAidService.ClearThirdStepValues();
            await NavigateBack();
        }

        public override async void OnBackButtonPressed()
        {
            await ClearValuesAndNavigateBack();
        }

        /// <summary>
        /// Any item other than the slide radio counts as sideshift. Tapping slide gives slide true,
        /// sideshift false and the flag true; tapping sideshift gives the reverse. This keeps the
        /// pair exclusive without relying on a radio group.
        /// </summary>
        private void OnRadioToggleChanged(IRadioViewModel item)
        {
            if (Equals(SlideOpeningViewModel, item))
            {
                SlideOpeningViewModel.IsSelected = true;
                SideshiftOpeningViewModel.IsSelected = false;
                IsSlideOpeningSelected = true;
            }
            else
            {
                SlideOpeningViewModel.IsSelected = false;
                SideshiftOpeningViewModel.IsSelected = true;
                IsSlideOpeningSelected = false;
            }
        }
    }
}
