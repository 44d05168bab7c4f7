/*
 * A view model for one calibration-aid step in which the user confirms the application rate and
 * speed, alongside either a slide opening or a calibration factor. The constructor starts loading
 * slider-position factors and working-width lookup data in the background, then sets labels,
 * starting values, text-field view models and commands, in that order. Editing the rate or speed
 * parses the text and recalculates the slide opening from the diary's latest spread setting.
 * Continue saves the values through the calibration-aid service and navigates on. Back clears only
 * this step's values, while a confirmed cancel clears everything.
 */
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using CommunityToolkit.Mvvm.Input;
using Prism.Commands;
using Prism.Services;
using SpreaderToolbox.CalibrationAid.Resx;
using SpreaderToolbox.Converter;
using SpreaderToolbox.Core;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Resources;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Extensions;
using SpreaderToolbox.Resx;
using Selmero.Dotnet.CalibrationFactorCalculation.Extensions;
using Unit_Conversion;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Unit_Conversion.DependencyServices.ServiceInterfaces;
using Unit_Conversion.Enums;
using Xamarin.Forms;
using SpreaderToolbox.Core.Services;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;

namespace SpreaderToolbox.ViewModels.OptimizationFolder.CalibrationAidFolder
{
    public class CalibrationAidFurtherInformationPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Colour and size shared by the icon-font images for rate, speed and slide opening.
        /// </summary>
        private static readonly Color ICON_COLOR = Colors.FontPrimary;
        private const double ICON_SIZE = 32.0;
        private readonly ICalibrationAidService calibrationAidService;
        private readonly IUnitConverterService _converterService;
        private readonly IWorkingWidthLookUpService _workingWidthLookUpService;
        private readonly ISliderPositionFactorService _sliderPositionFactorService;
        private readonly ILookupService _lookupService;
        private readonly NullableDoubleConverter doubleConverter;
        /// <summary>
        /// Filled by GetBasicData, which runs without being awaited, and passed as-is to the
        /// slider-position calculation in ReCalculateSlider.
        /// </summary>
        private List<SliderPositionFactor> _sliderPositionFactors;

        #region Labels

        public string PageTitle { get; set; }
        public string ContinueButtonText { get; set; }
        public string ApplicationRateLabelText { get; set; }
        public string SpeedLabelText { get; set; }
        public string SlideOpeningLabelText { get; set; }
        public string CalibrationFactorLabelText { get; set; }

        #endregion

        /// <summary>
        /// Set once in InitializeVariables before the text fields are built. It decides whether the
        /// slide-opening field or the calibration-factor field is shown, never both.
        /// </summary>
        public bool IsSlideOpeningVisible { get; set; }
        /// <summary>
        /// The four value setters go through SetProperty, so the continue command's
        /// ObservesProperty hooks re-run CanContinue whenever any of them changes.
        /// </summary>
        public double? ApplicationRateValue
        {
            get => applicationRateValue;
            set => SetProperty(ref applicationRateValue, value);
        }
        public double? SpeedValue
        {
            get => speedValue;
            set => SetProperty(ref speedValue, value);
        }
        public double? SlideOpeningValue
        {
            get => slideOpeningValue;
            set => SetProperty(ref slideOpeningValue, value);
        }
        public double? CalibrationFactorValue
        {
            get => calibrationFactorValue;
            set => SetProperty(ref calibrationFactorValue, value);
        }
        /// <summary>
        /// Holds the unit type string from the machine profile, or empty. Only "metric" picks the
        /// metric rate icon; the string is also passed to the unit converters for the trailing unit
        /// text.
        /// </summary>
        public string UnitOfMeasurement { get; set; }

        #region Icons

        public ImageSource ApplicationRateIcon { get; set; }
        /// <summary>
        /// Each read builds a new icon-font image rather than caching one.
        /// </summary>
        public ImageSource SpeedIcon
        {
            get => MySpreaderIcons.SPEED.ToIconFont(
                iconFont: "myspreader_iconfont",
                color: ICON_COLOR,
                size: ICON_SIZE);
        }
        public ImageSource SlideOpeningIcon
        {
            get => MySpreaderIcons.SCHIEBER.ToIconFont(
                iconFont: "myspreader_iconfont",
                color: ICON_COLOR,
                size: ICON_SIZE);
        }
        public ImageSource CalibrationFactorIcon
        {
            get => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_kalibrierfaktor.png");
        }

        #endregion

        public string LabelText { get; set; }

        #region Stepper

        /// <summary>
        /// Built in the constructor with five steps and step 1 active; its ChangeCommand is
        /// attached later, only when not optimizing again.
        /// </summary>
        public IStepIndicatorViewModel StepperModel { get; }

        #endregion

        private ImageSource leftImageSource;
        private double? applicationRateValue;
        private double? speedValue;
        private double? slideOpeningValue;
        private double? calibrationFactorValue;

        public ImageSource LeftImageSource
        {
            get => leftImageSource;
            set => SetProperty(ref leftImageSource, value);
        }
        public ImageSource RightImageSource { get => Icons.CLOSE.ToIconFont(iconFont: "UIFrameworkIcons", size: 24.0); }
        public ICommand ContinueButtonCommand { get; set; }
        public ICommand LeftImageCommand { get; set; }
        public ICommand RightImageCommand { get; set; }

        public ITextFieldViewModel ApplicationRateViewModel { get; set; }
        public ITextFieldViewModel SpeedViewModel { get; set; }
        public ITextFieldViewModel SlideOpeningViewModel { get; set; }
        public ITextFieldViewModel CalibrationFactorViewModel { get; set; }

        public CalibrationAidFurtherInformationPageViewModel(IPageDialogService pageDialogService,
            INavigationStackService navigationStackService,
            ICalibrationAidService calibrationAidService,
            IUnitConverterService converterService,
            IWorkingWidthLookUpService workingWidthLookUpService,
            ISliderPositionFactorService sliderPositionFactorService,
            ILookupService lookupService,
            IReportService reportService) : base(pageDialogService, navigationStackService, reportService)
        {
            this.calibrationAidService = calibrationAidService;
            _converterService = converterService;
            _workingWidthLookUpService = workingWidthLookUpService;
            _sliderPositionFactorService = sliderPositionFactorService;
            _lookupService = lookupService;

            this.doubleConverter = new NullableDoubleConverter();

            // The stepper must exist before InitializeCommands runs, because that method assigns
            // its ChangeCommand.
            StepperModel = new StepIndicatorViewModel(title: TranslationLoader.LoadCalibrationAidTranslation("EnterFurtherInformation"), actualCount: 5, actualStep: 1);

            // The load is not awaited, so the constructor finishes first. Only a faulted task
            // reaches HandleTaskFailure; a successful one needs no continuation.
            GetBasicData().ContinueWith(HandleTaskFailure, TaskContinuationOptions.OnlyOnFaulted);

            // The order matters: the text fields need the labels, icons and values set by the
            // first two calls.
            InitializeLocales();
            InitializeVariables();
            InitializeViewModels();
            InitializeCommands();
        }

        #region Initializing

        private void InitializeLocales()
        {
            PageTitle = TranslationLoader.LoadCalibrationAidTranslation("CalibrationAid");
            ContinueButtonText = AppResources.NextButton;
            LabelText = TranslationLoader.LoadCalibrationAidTranslation("CalibrationAidFurtherInformationLabelText");
            ApplicationRateLabelText = TranslationLoader.LoadCalibrationAidTranslation("ApplicationRate");
            SpeedLabelText = TranslationLoader.LoadCalibrationAidTranslation("Speed");
            SlideOpeningLabelText = TranslationLoader.LoadCalibrationAidTranslation("SliderOpening");
            CalibrationFactorLabelText = AppResources.CalFaktor;
        }

        private void InitializeVariables()
        {
            UnitOfMeasurement = calibrationAidService.GetDiary().machineProfile?.unitType ?? string.Empty;
            if (UnitOfMeasurement == "metric")
                ApplicationRateIcon = MySpreaderIcons.SPREAD_RATE.ToIconFont(iconFont: "myspreader_iconfont", color: ICON_COLOR, size: ICON_SIZE);
            else
                ApplicationRateIcon = MySpreaderIcons.SPREAD_RATE_US.ToIconFont(iconFont: "myspreader_iconfont", color: ICON_COLOR, size: ICON_SIZE);

            // A null saved rate means this step has no stored values yet, so the fields are seeded
            // from the diary. Otherwise the values previously saved for this step are restored.
            if (calibrationAidService.GetApplicationRate() == null)
            {
                ApplicationRateValue = calibrationAidService.GetDiary().spreadVolumne;
                // A stored working speed of 0.0 is treated as unset, so the field starts empty
                // instead of showing 0.
                SpeedValue = calibrationAidService.GetDiary().workingSpeed == 0.0 ? default : calibrationAidService.GetDiary().workingSpeed;
                SpreadSetting latestSpreadSetting = null;
                // The latest setting is taken from the last mobile test kit test when any exist,
                // otherwise from the initial spread setting. Either one may be null, which leaves
                // the factor and slide opening null.
                if (calibrationAidService.GetDiary().mobileTestKitTests?.Any() == true)
                    latestSpreadSetting = calibrationAidService.GetDiary().mobileTestKitTests.Last()?.SpreadSetting;
                else
                    latestSpreadSetting = calibrationAidService.GetDiary().initialSpreadSetting;
                CalibrationFactorValue = latestSpreadSetting?.calFactor;

                // The slide opening is only seeded when electronic slider control is off or unset,
                // since in that case it is the field shown.
                if (calibrationAidService.GetDiary().machineProfile.spreader.configuration.electronicSliderControl == null || calibrationAidService.GetDiary().machineProfile.spreader.configuration.electronicSliderControl == false)
                {
                    SlideOpeningValue = latestSpreadSetting?.manualSliderPosition?.sliderPos;
                }
            }
            else
            {
                ApplicationRateValue = calibrationAidService.GetApplicationRate();
                SpeedValue = calibrationAidService.GetSpeed();
                CalibrationFactorValue = calibrationAidService.GetCalibrationFactor();
                SlideOpeningValue = calibrationAidService.GetSlideOpening();
            }

            // A missing calibration factor stays null. Rounding to two decimals turns 1.23456
            // into 1.23.
            CalibrationFactorValue = CalibrationFactorValue.HasValue ? Math.Round(CalibrationFactorValue.Value, 2) : CalibrationFactorValue;

            if (calibrationAidService.GetDiary().machineProfile.spreader.configuration.electronicSliderControl == null || calibrationAidService.GetDiary().machineProfile.spreader.configuration.electronicSliderControl == false)
            {
                // Same rule for the slider opening when slider control is manual or unset.
                SlideOpeningValue = SlideOpeningValue.HasValue ? Math.Round(SlideOpeningValue.Value, 2) : SlideOpeningValue;
            }

            // Electronic slider control hides the slide opening and shows the calibration factor.
            // False or null (including a missing profile) shows the slide opening instead.
            if (calibrationAidService.GetDiary().machineProfile?.spreader?.configuration?.electronicSliderControl == true)
            {
                IsSlideOpeningVisible = false;
            }
            else
            {
                IsSlideOpeningVisible = true;
            }
        }

        private void InitializeViewModels()
        {
            // ToString on a null nullable double gives an empty string, so unset values start as
            // empty fields.
            ApplicationRateViewModel = new TextFieldViewModel(
                leadingIconSource: ApplicationRateIcon,
                description: ApplicationRateLabelText,
                trailingText: (string)new UnitToSpreadVolumeConverter().Convert(UnitOfMeasurement, typeof(string), null, null),
                keyboard: Keyboard.Numeric
            )
            {
                Text = ApplicationRateValue.ToString(),
                TextCompletedCommand = new Command(OnApplicationRateChanged)
            };

            SpeedViewModel = new TextFieldViewModel(
                leadingIconSource: SpeedIcon,
                description: SpeedLabelText,
                trailingText: (string)new UnitToSpeedConverter().Convert(UnitOfMeasurement, typeof(string), null, null),
                keyboard: Keyboard.Numeric
            )
            {
                Text = SpeedValue.ToString(),
                TextCompletedCommand = new Command(OnSpeedChanged)
            };

            // The slide opening is read-only for the user. It changes only when ReCalculateSlider
            // writes its Text.
            SlideOpeningViewModel = new TextFieldViewModel(
                leadingIconSource: SlideOpeningIcon,
                description: SlideOpeningLabelText,
                keyboard: Keyboard.Numeric
            )
            {
                Text = SlideOpeningValue.ToString(),
                IsVisible = IsSlideOpeningVisible,
                IsEnabled = false,
            };

            // Shown exactly when the slide opening is hidden, and also read-only.
            CalibrationFactorViewModel = new TextFieldViewModel(
                leadingIconSource: CalibrationFactorIcon,
                description: CalibrationFactorLabelText,
                keyboard: Keyboard.Numeric
            )
            {
                Text = CalibrationFactorValue.ToString(),
                IsVisible = !IsSlideOpeningVisible,
                IsEnabled = false,
            };
        }

        private void InitializeCommands()
        {
            // Because of the ObservesProperty calls, the button's enabled state follows the four
            // values without any manual RaiseCanExecuteChanged.
            ContinueButtonCommand = new DelegateCommand(async () => await SaveAndContinue(), CanContinue)
                .ObservesProperty(() => ApplicationRateValue)
                .ObservesProperty(() => SpeedValue)
                .ObservesProperty(() => SlideOpeningValue)
                .ObservesProperty(() => CalibrationFactorValue);

            // When optimizing again there is no back arrow and no stepper command. The hardware
            // back button then goes through Cancel (see OnBackButtonPressed).
            if (!calibrationAidService.IsOptimizingAgain())
            {
                LeftImageCommand = new Command(async () => await ClearValuesAndNavigateBack());
                StepperModel.ChangeCommand = new AsyncRelayCommand<int>(async (int step) => await StepperDotTapped(step));
                LeftImageSource = Icons.ARROW_LEFT.ToIconFont("UIFrameworkIcons", size: 24.0);
            }

            RightImageCommand = new Command(async () => await Cancel());
        }

        #endregion

        #region Functions

        private bool CanContinue()
        {
            // Rate and speed are both required, plus at least one of the other two. For example,
            // rate 150, speed 12, slide null and factor 1.1 gives true, while rate 150 with speed
            // null gives false.
            if (ApplicationRateValue != null && SpeedValue != null && (SlideOpeningValue != null || CalibrationFactorValue != null))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private async Task SaveAndContinue()
        {
            calibrationAidService.SaveFurtherInformation(
                applicationRate: ApplicationRateValue,
                speed: SpeedValue,
                slideOpening: SlideOpeningValue,
                calibrationFactor: CalibrationFactorValue);

            // A repeat optimization jumps straight to the bucket-volume page. A first pass
            // continues to the opening-version page.
            if (calibrationAidService.IsOptimizingAgain())
                await NavigateTo("CalibrationAidBucketVolumePage");
            else
                await NavigateTo("CalibrationAidOpeningVersionPage");
        }

        private async Task Cancel()
        {
            // Values are cleared and the stack reset to the optimization choice only if the user
            // accepts the dialog; declining leaves everything unchanged.
            if (await this.pageDialogService.DisplayAlertAsync(
                title: TranslationLoader.LoadCalibrationAidTranslation("CancelProcess"),
                message: TranslationLoader.LoadCalibrationAidTranslation("CalibrationAidCancelProcessDialogMessage"),
                acceptButton: AppResources.DisplayAlertYes,
                cancelButton: AppResources.DisplayAlertNo))
            {
                calibrationAidService.ClearAllValues();
                await NavigateTo("ChooseOptimizationPage", clearStack: true);
            }
        }

        private async Task StepperDotTapped(int step)
        {
            // Only a tap on step 1 does anything; taps on other dots are ignored.
            if (step == 1)
                await ClearValuesAndNavigateBack();
        }

        private async Task ClearValuesAndNavigateBack()
        {
            // Only the second step's values are cleared before going back, so earlier steps keep
            // their input.
            calibrationAidService.ClearSecondStepValues();
            await NavigateBack();
        }

        #endregion

        #region Overrides

        /// <summary>
        /// An async void override, so exceptions from Cancel or the navigation are not returned to
        /// the caller.
        /// </summary>
        public override async void OnBackButtonPressed()
        {
            if (calibrationAidService.IsOptimizingAgain())
            {
                await Cancel();
            }
            else
            {
                await ClearValuesAndNavigateBack();
            }
        }

        #endregion

        #region EventHandler

        private void OnApplicationRateChanged()
        {
            // The edited text is parsed back to a nullable double before recalculating. The value
            // is set first so that ReCalculateSlider sees the new number.
            ApplicationRateValue = (double?)doubleConverter.ConvertBack(ApplicationRateViewModel.Text, typeof(double?), null, null);
            ReCalculateSlider();
        }

        private void OnSpeedChanged()
        {
            SpeedValue = (double?)doubleConverter.ConvertBack(SpeedViewModel.Text, typeof(double?), null, null);
            ReCalculateSlider();
        }

        private void ReCalculateSlider()
        {
            // Picks the spread setting the same way InitializeVariables does. If the last test has
            // no SpreadSetting the result is null, and the method stops there.
            var spreadSetting = calibrationAidService.GetDiary().initialSpreadSetting;
            if (calibrationAidService.GetDiary().mobileTestKitTests?.Any() == true)
                spreadSetting = calibrationAidService.GetDiary().mobileTestKitTests?.Last()?.SpreadSetting;

            if (spreadSetting is null)
                return;

            Selmero.Dotnet.CalibrationFactorCalculation.Models.SpreadVolumeControl spreadVolumeControl;

            // A recalculation needs all of these: a manual slider position, no machine type
            // containing "ts" (case-insensitive), and a calibration factor, working width, speed
            // and rate. If any is missing, the method returns and the slide opening keeps its old
            // value.
            if (spreadSetting.manualSliderPosition != null && spreadSetting.machineTypes?.Any(x => x?.ToLower()?.Contains("ts") == true) != true && CalibrationFactorValue != null && spreadSetting.workingWidth != null && SpeedValue != null && ApplicationRateValue != null)
            {
                var zgbBeltFloorDosage = calibrationAidService.GetDiary().machineProfile?.spreader?.configuration?.zgbBeltFloorDosage;
                var machineType = calibrationAidService.GetDiary().machineProfile?.spreader?.settingsMachineType;
                // Only an explicit false counts as imperial. In that case the working width is
                // mapped through the lookup data, speed goes from mph to km/h and rate from lb/ac
                // to kg/ha; true or null uses the values unchanged.
                var profileMeasurementSystem = calibrationAidService.GetDiary().machineProfile.IsProfileMetric();

                // Belt-floor dosage uses the ZgB slider formula with the litre weight, which
                // defaults to 1 when missing. Any other case uses the factor-based calculation
                // with the loaded slider-position factors and the material's position function
                // description.
                if (zgbBeltFloorDosage == true)
                {
                    spreadVolumeControl = new Selmero.Dotnet.CalibrationFactorCalculation.Models.SpreadVolumeControl()
                            .GetZgBSlider(
                                    profileMeasurementSystem == false ? _lookupService.GetRealWorkingWidths(new List<double> { (double)spreadSetting.workingWidth }, MeasurementSystem.Imperial.ToString()).FirstOrDefault() : (double)spreadSetting.workingWidth,
                                    profileMeasurementSystem == false ? _converterService.ConvertMilesPerHourToKilometersPerHour((double)SpeedValue) : (double)SpeedValue,
                                    profileMeasurementSystem == false ? _converterService.ConvertPoundsPerAcreToKilogramsPerHectare((double)ApplicationRateValue) : (double)ApplicationRateValue,
                                    spreadSetting.weight1L ?? 1
                                );
                }
                else
                {
                    spreadVolumeControl = Selmero.Dotnet.CalibrationFactorCalculation
                    .Services.SliderPositionCalculation.GetSliderPosition(
                        sliderPositionFactors: _sliderPositionFactors,
                        machineType: machineType,
                        workingWidth: profileMeasurementSystem == false ? _lookupService.GetRealWorkingWidths(new List<double> { (double)spreadSetting.workingWidth }, MeasurementSystem.Imperial.ToString()).FirstOrDefault() : (double)spreadSetting.workingWidth,
                        speed: profileMeasurementSystem == false ? _converterService.ConvertMilesPerHourToKilometersPerHour((double)SpeedValue) : (double)SpeedValue,
                        kgHa: profileMeasurementSystem == false ? _converterService.ConvertPoundsPerAcreToKilogramsPerHectare((double)ApplicationRateValue) : (double)ApplicationRateValue,
                        calibrationFactor: (double)CalibrationFactorValue,
                        positionFunctionDescription: calibrationAidService.GetDiary().materialFavorite.appFilterElement.sliderPositionFunctionDescription
                        );
                }
            }
            else
                return;

            // The full-precision result is stored, while the field shows it rounded to one
            // decimal; for example 23.46 is displayed as "23.5". A null SliderPosition shows as
            // "0" through GetValueOrDefault.
            SlideOpeningValue = spreadVolumeControl.SliderPosition;
            SlideOpeningViewModel.Text = Math.Round(this.SlideOpeningValue.GetValueOrDefault(), 1).ToString();
        }

        #region BasicData

        private async Task GetBasicData()
        {
            // Materialised into a list so the calculation can reuse it on every edit.
            _sliderPositionFactors = (await _sliderPositionFactorService.GetSliderPositionFactors()).ToList();
            _lookupService.SetLookupData(await _workingWidthLookUpService.GetWorkingWidthLookUpObjects());
        }

        private void HandleTaskFailure(Task task)
        {
            // Returning true marks each inner exception as handled after its crash report is sent,
            // so Handle does not rethrow.
            task.Exception?.Handle(exception =>
            {
                this.ReportService.SendCrashReport(exception);
                return true;
            });
        }

        #endregion

        #endregion
    }
}
