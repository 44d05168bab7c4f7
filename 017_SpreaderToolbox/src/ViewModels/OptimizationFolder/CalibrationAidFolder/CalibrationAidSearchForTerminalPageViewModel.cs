/*
 * Drives the terminal step of the calibration-aid flow, where the user chooses "no terminal" or
 * "terminal installed" plus a terminal type, and can save that type into the diary's machine
 * profile. The constructor restores earlier choices from the calibration-aid service, which every
 * step reads and writes, and then builds the radio, text-field and checkbox view models. Continue
 * is enabled by CanContinue. It writes the choices back to the service and routes to the
 * calibration-factor or bucket-volume page, depending on whether the chosen terminal supports
 * calibration aid. If a BLE connection is already up when the page is built, the selection is
 * skipped and the flow jumps to the calibration-factor page.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Selviria.IoM.AppFramework.BLE.Connection;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.Services;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.CheckboxAndRadio;
using Selviria.IoM.UIFramework.ViewModels.Section;
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using Xamarin.Forms;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using CommunityToolkit.Mvvm.Input;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.CalibrationAid.Resx;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Models.UI;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Sources;
using SpreaderToolbox.ViewModels.OptimizationFolder.CalibrationAidFolder.BottomSheets;

namespace SpreaderToolbox.ViewModels.OptimizationFolder.CalibrationAidFolder
{
    public class CalibrationAidSearchForTerminalPageViewModel : BaseViewModel
    {
        private readonly ICalibrationAidService calibrationAidService;
        private readonly IConnectionReferenceRepository connectionReferenceRepository;
        private readonly IOverlayService _overlayService;

        /// <summary>
        /// Bottom sheet listing terminal types; it is created once per page and reused each time
        /// ShowTerminalOptionsCommand opens it.
        /// </summary>
        private readonly IBottomSheetViewModel terminalTypeBottomSheetItem;

        /// <summary>
        /// Loaded from the service in InitializeVariables; its machine profile supplies a fallback
        /// terminal type and receives the chosen type when saving.
        /// </summary>
        private Diary diary;

        private bool shouldSelectTerminal;
        public bool ShouldSelectTerminal
        {
            get => shouldSelectTerminal;
            set => SetProperty(ref shouldSelectTerminal, value);
        }

        /// <summary>
        /// Null means neither radio is chosen yet, which keeps Continue disabled; false means no
        /// terminal, true means a terminal is installed.
        /// </summary>
        private bool? terminalInstalledSelected;
        public bool? TerminalInstalledSelected
        {
            get => terminalInstalledSelected;
            set => SetProperty(ref terminalInstalledSelected, value);
        }

        private bool saveInMachineProfile;
        public bool SaveInMachineProfile
        {
            get => saveInMachineProfile;
            set => SetProperty(ref saveInMachineProfile, value);
        }

        public string PageTitle { get; set; }
        public string ContinueButtonText { get; set; }
        public string NoTerminalText { get; set; }
        public string TerminalInstalledText { get; set; }
        public string SelectYourTerminalTypeText { get; set; }
        public string CheckBoxText { get; set; }
        public string LabelText { get; set; }

        private string terminalType;
        public string TerminalType
        {
            get => terminalType;
            set
            {
                SetProperty(ref terminalType, value);
                OnPropertyChanged(nameof(TerminalType));
            }
        }

        public IStepIndicatorViewModel StepperModel { get; }

        public ImageSource LeftImageSource => IconFontExtensions.ToIconFont(Icons.ARROW_LEFT);
        public ImageSource RightImageSource => IconFontExtensions.ToIconFont(Icons.CLOSE);
        public ImageSource ArrowDownIconSource => IconFontExtensions.ToIconFont(Icons.ARROW_DOWN);

        public ICommand LeftImageCommand { get; set; }
        public ICommand RightImageCommand { get; set; }
        public ICommand ContinueButtonCommand { get; set; }
        public ICommand ShowTerminalOptionsCommand { get; set; }

        public ITextFieldViewModel TerminalViewModel { get; set; }
        public IRadioViewModel NoTerminalRadioViewModel { get; set; }
        public IRadioViewModel TerminalRadioViewModel { get; set; }
        public ICheckboxViewModel CheckboxViewModel { get; set; }
        public ISectionHeaderCellViewModel SectionHeaderViewModel { get; private set; }

        public CalibrationAidSearchForTerminalPageViewModel(IPageDialogService pageDialogService,
            INavigationStackService navigationStackService,
            ICalibrationAidService calibrationAidService,
            IConnectionReferenceRepository connectionReferenceRepository,
            IReportService reportService,
            IOverlayService overlayService) : base(pageDialogService, navigationStackService, reportService)
        {
            this.calibrationAidService = calibrationAidService;
            this.connectionReferenceRepository = connectionReferenceRepository;
            _overlayService = overlayService;

            terminalTypeBottomSheetItem = new TerminalTypeBottomSheetViewModel(calibrationAidService);

            StepperModel = new StepIndicatorViewModel(TranslationLoader.LoadCalibrationAidTranslation("SearchForTerminal"), 5, 3);

            SectionHeaderViewModel = new SectionHeaderCellViewModel(TranslationLoader.LoadCalibrationAidTranslation("SelectTerminal").ToUpper())
            {
                HasDivider = true,
                HasTopSpacing = false,
                HasBottomSpacing = false
            };

            // Order matters: InitializeVariables runs before the view models so their initial Text
            // and IsSelected pick up restored values, and InitializeCommands runs before
            // InitializeViewModels so ShowTerminalOptionsCommand exists when it is handed to the
            // text field.
            InitializeLocales();
            InitializeCommands();
            InitializeVariables();
            InitializeViewModels();
            // The BLE check is started from the constructor and not awaited here, so it may
            // navigate away before the page is shown.
            CheckBLEConnection().ThrowOnMainThread();
        }

        private void InitializeLocales()
        {
            PageTitle = TranslationLoader.LoadCalibrationAidTranslation("CalibrationAid");
            ContinueButtonText = AppResources.NextButton;
            NoTerminalText = TranslationLoader.LoadCalibrationAidTranslation("NoTerminal");
            TerminalInstalledText = TranslationLoader.LoadCalibrationAidTranslation("TerminalInstalled");
            SelectYourTerminalTypeText = TranslationLoader.LoadCalibrationAidTranslation("SelectYourTerminalType");
            LabelText = TranslationLoader.LoadCalibrationAidTranslation("ContinueWithCalibrationTestOnYourTerminal");
            CheckBoxText = TranslationLoader.LoadCalibrationAidTranslation("SaveInChosenMachineProfile");
        }

        private void InitializeCommands()
        {
            LeftImageCommand = new AsyncRelayCommand(async () =>
            {
                await ClearValuesAndNavigateBack();
            });

            RightImageCommand = new AsyncRelayCommand(async () =>
            {
                await Cancel();
            });

            StepperModel.ChangeCommand = new AsyncRelayCommand<int>(async step =>
            {
                await StepperDotTapped(step);
            });

            // Re-evaluates CanContinue whenever TerminalInstalledSelected or TerminalType raises a
            // change, so picking a radio or a terminal type enables the button.
            ContinueButtonCommand = new DelegateCommand(async () =>
                {
                    await SaveAndContinue();
                }, CanContinue)
                .ObservesProperty(() => TerminalInstalledSelected)
                .ObservesProperty(() => TerminalType);

            ShowTerminalOptionsCommand = new AsyncRelayCommand(async () =>
            {
                // Resets the sheet's own state before each display; the type check is needed
                // because the field is typed as the interface.
                if (terminalTypeBottomSheetItem is TerminalTypeBottomSheetViewModel terminalTypeBottomSheetViewModel)
                {
                    terminalTypeBottomSheetViewModel.InitializeVariables();
                }
                
                await _overlayService.ShowOverlay(terminalTypeBottomSheetItem);
            });
        }

        private void InitializeVariables()
        {
            SaveInMachineProfile = calibrationAidService.GetSaveTerminalTypeInMachineProfile();
            diary = calibrationAidService.GetDiary();
            // Precedence: a stored "no terminal" flag wins, then a terminal type already stored in
            // the service, then the type in the diary's machine profile. If none applies,
            // TerminalInstalledSelected stays null and Continue stays disabled.
            if (calibrationAidService.GetNoTerminal() == true)
            {
                TerminalInstalledSelected = false;
            }
            else if (calibrationAidService.GetTerminalType() != null)
            {
                TerminalInstalledSelected = true;
                TerminalType = calibrationAidService.GetTerminalType();
            }
            else if (!string.IsNullOrEmpty(diary.machineProfile.spreader.configuration.terminalType))
            {
                TerminalType = diary.machineProfile.spreader.configuration.terminalType;
                TerminalInstalledSelected = true;
            }
        }

        private void InitializeViewModels()
        {
            // Disabled so no type can be typed freely; a type is chosen only through the trailing
            // arrow icon, which opens the bottom sheet.
            TerminalViewModel = new TextFieldViewModel(null, ArrowDownIconSource, SelectYourTerminalTypeText)
            {
                IsEnabled = false,
                TrailingIconCommand = ShowTerminalOptionsCommand,
                Text = TerminalType
            };

            NoTerminalRadioViewModel = new RadioViewModel(NoTerminalText, true)
            {
                ToggleChangedCommand = new RelayCommand<IRadioViewModel>(OnRadioToggleChanged)
            };

            TerminalRadioViewModel = new RadioViewModel(TerminalInstalledText, true)
            {
                ToggleChangedCommand = new RelayCommand<IRadioViewModel>(OnRadioToggleChanged)
            };

            CheckboxViewModel = new CheckboxViewModel(CheckBoxText)
            {
                IsSelected = SaveInMachineProfile,
                HasInnerMargin = false
            };
        }

        /// <summary>
        /// Truth table: null gives false and false (no terminal) gives true. True gives true only
        /// with a non-empty TerminalType, so "installed" with TerminalType "" gives false.
        /// </summary>
        private bool CanContinue()
        {
            var result = TerminalInstalledSelected != null;
            if (TerminalInstalledSelected == true)
                result = TerminalInstalledSelected == true && !string.IsNullOrEmpty(TerminalType);
            return result;
        }

        private async Task SaveAndContinue()
        {
            // Negates the nullable choice: "installed" stores NoTerminal false and "no terminal"
            // stores true. Continue is only enabled when the choice is not null.
            calibrationAidService.SetNoTerminal(!TerminalInstalledSelected);
            calibrationAidService.SetTerminalType(TerminalType);
            // The checkbox state is read only now, because CheckboxViewModel.IsSelected is not
            // pushed into SaveInMachineProfile while the page is open.
            SaveInMachineProfile = CheckboxViewModel.IsSelected;
            calibrationAidService.SetSaveTerminalTypeInMachineProfile(SaveInMachineProfile);
            // The diary's machine profile is changed only when a terminal is installed and saving
            // was requested; with "no terminal", the profile's stored type is left as it is.
            if (TerminalInstalledSelected! == true && SaveInMachineProfile)
            {
                diary.machineProfile.spreader.configuration.terminalType = TerminalType;
            }

            // Looks up the chosen name among the terminals available for the diary's machine type.
            // An unknown name, a terminal without calibration-aid support and the "no terminal"
            // choice all lead to the bucket-volume page.
            var currentTerminalType = TerminalTypeItemSources.GetAvailableTerminals(calibrationAidService.GetDiary().machineProfile.spreader.machineType).FirstOrDefault(x => x.Name.Equals(TerminalType));
            if (TerminalInstalledSelected == true && currentTerminalType != null && currentTerminalType.CanCalibrationAid)
            {
                await NavigateTo("CalibrationAidEnterCalibrationFactorPage");
            }
            else
            {
                await NavigateTo("CalibrationAidBucketVolumePage");
            }
        }

        private async Task Cancel()
        {
            // Asks for confirmation; only on "yes" are all stored calibration-aid values cleared
            // before returning to the optimization choice page.
            if (await pageDialogService.DisplayAlertAsync(
                TranslationLoader.LoadCalibrationAidTranslation("CancelProcess"),
                TranslationLoader.LoadCalibrationAidTranslation("CalibrationAidCancelProcessDialogMessage"),
                AppResources.DisplayAlertYes,
                AppResources.DisplayAlertNo))
            {
                calibrationAidService.ClearAllValues();
                await NavigateTo("ChooseOptimizationPage", null, true);
            }
        }

        private async Task CheckBLEConnection()
        {
            // Any connection whose target implements IConnected counts as connected. After a
            // one-second delay the flow goes straight to the calibration-factor page, and the
            // terminal selection set up in the else branch is never shown.
            if (connectionReferenceRepository.Connections.Any(c => c.Target is IConnected))
            {
                await Task.Delay(TimeSpan.FromSeconds(1)).ConfigureAwait(true);
                await NavigateTo("CalibrationAidEnterCalibrationFactorPage");
            }
            else
            {
                ShouldSelectTerminal = true;
                StepperModel.Title = TranslationLoader.LoadCalibrationAidTranslation("SelectTerminal");
            }
        }

        private async Task StepperDotTapped(int step)
        {
            // Tapping an earlier step dot clears the stored values of the later steps before
            // navigating. Step 1 clears steps two and three, step 2 clears step three, and step 3
            // goes back like the back arrow; other numbers do nothing.
            switch (step)
            {
                case 1:
                    calibrationAidService.ClearSecondStepValues();
                    calibrationAidService.ClearThirdStepValues();
                    await NavigateTo("CalibrationAidOperationSelectionPage", null, true);
                    break;
                case 2:
                    calibrationAidService.ClearThirdStepValues();
                    await NavigateTo("CalibrationAidFurtherInformationPage", null, true);
                    break;
                case 3:
                    await ClearValuesAndNavigateBack();
                    break;
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Refreshes the type from the service each time the page is shown, so a value stored
            // there meanwhile replaces the current one; a null stored value leaves it unchanged.
            if (calibrationAidService.GetTerminalType() != null)
            {
                TerminalType = calibrationAidService.GetTerminalType();
            }
        }

        private async Task ClearValuesAndNavigateBack()
        {
            // Clears the fourth step's stored values so that leaving backwards does not keep them.
            calibrationAidService.ClearFourthStepValues();
            await NavigateBack();
        }

        public override async void OnBackButtonPressed()
        {
            await ClearValuesAndNavigateBack();
        }

        private void OnPropertyChanged(string propertyName = null)
        {
            // Also reached from the TerminalType setter while InitializeVariables runs, before
            // InitializeViewModels has created TerminalViewModel; the null check covers that case.
            if (propertyName.Equals(nameof(TerminalType)) && TerminalViewModel != null)
            {
                TerminalViewModel.Text = TerminalType;
            }
        }

        private void OnRadioToggleChanged(IRadioViewModel item)
        {
            // Keeps the two radios mutually exclusive and mirrors the choice into
            // TerminalInstalledSelected, which triggers the Continue re-check. Any item other than
            // TerminalRadioViewModel is treated as the "no terminal" radio.
            if (Equals(TerminalRadioViewModel, item))
            {
                TerminalRadioViewModel.IsSelected = true;
                NoTerminalRadioViewModel.IsSelected = false;
                TerminalInstalledSelected = true;
            }
            else
            {
                TerminalRadioViewModel.IsSelected = false;
                NoTerminalRadioViewModel.IsSelected = true;
                TerminalInstalledSelected = false;
            }
        }
    }
}
