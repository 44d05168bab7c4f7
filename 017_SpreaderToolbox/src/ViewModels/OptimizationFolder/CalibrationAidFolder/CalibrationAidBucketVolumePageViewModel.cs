/*
 * Drives the bucket-volume step of the calibration aid. It derives a starting weight and bucket
 * volume from the calibration aid service and shows them, along with a time, in three text fields.
 * Only the weight can be edited; each new weight is clamped, turned back into a volume and time,
 * and the volume is saved to the service again. Weight and volume are held in kilograms and
 * liters. They are converted to pounds and gallons only for display, when the diary's machine
 * profile is imperial. Continuing opens a notes dialog whose button leads on to the timer page.
 */
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using Selviria.IoM.UIFramework.Commands;
using Selviria.IoM.UIFramework.Services;
using CommunityToolkit.Mvvm.Input;
using Prism.Commands;
using Prism.Services;
using SpreaderToolbox.Converter;
using SpreaderToolbox.CalibrationAid.Resx;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Core.Resources;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using Selmero.Dotnet.CalibrationFactorCalculation.Services;
using Selviria.IoM.UIFramework.ViewModels.Buttons;
using Unit_Conversion.DependencyServices.ServiceInterfaces;
using Unit_Conversion.Enums;

namespace SpreaderToolbox.ViewModels.OptimizationFolder.CalibrationAidFolder
{
    public class CalibrationAidBucketVolumePageViewModel : BaseViewModel
    {
        private readonly ICalibrationAidService calibrationAidService;
        private readonly IOverlayService dialogService;
        private readonly IUnitConverterService _unitConverterService;
        private readonly IPreferences preferences;
        /// <summary>
        /// Parses the weight field's text back into a nullable double in GetWeightUiValue.
        /// </summary>
        private readonly NullableDoubleConverter converter;

        /// <summary>
        /// Built once in InitializeViewModels and shown by the continue command. Its button is the
        /// only way this page moves on to the timer page.
        /// </summary>
        private IDialogViewModel dialogModel;

        public string PageTitle { get; set; }
        public string ContinueButtonText { get; set; }
        public string UnitOfMeasurement { get; set; }
        public string LabelText { get; set; }

        /// <summary>
        /// Shared by all three text field icons so they render with the same color and size.
        /// </summary>
        private static readonly Color ICON_COLOR = Colors.FontPrimary;
        private const double ICON_SIZE = 32;

        /// <summary>
        /// Held in liters whatever the unit setting; SetVolumeUiValue converts it to gallons for
        /// imperial profiles before display.
        /// </summary>
        private double? bucketVolumeValue;

        public double? BucketVolumeValue
        {
            get => bucketVolumeValue;
            set
            {
                SetProperty(ref bucketVolumeValue, value);
            }
        }

        /// <summary>
        /// Held in kilograms; GetWeightUiValue and SetWeightUiValue convert from and to pounds for
        /// imperial profiles.
        /// </summary>
        private double? weightValue;

        public double? WeightValue
        {
            get => weightValue;
            set
            {
                SetProperty(ref weightValue, value);
            }
        }

        /// <summary>
        /// Holds the service's main timer time divided by 1000. The time field shows it rounded to
        /// a whole number, or 30 while it is null.
        /// </summary>
        private double? timeValue;

        public double? TimeValue
        {
            get => timeValue;
            set
            {
                SetProperty(ref timeValue, value);
            }
        }

        public IStepIndicatorViewModel StepperModel { get; }

        public ImageSource LeftImageSource => Icons.ARROW_LEFT.ToIconFont();
        public ImageSource RightImageSource => Icons.CLOSE.ToIconFont();

        public ICommand ContinueButtonCommand { get; set; }
        public ICommand LeftImageCommand { get; set; }
        public ICommand RightImageCommand { get; set; }

        public ITextFieldViewModel BucketViewModel { get; set; }
        public ITextFieldViewModel WeightViewModel { get; set; }
        public ITextFieldViewModel TimeViewModel { get; set; }


        /// <summary>
        /// Lower bound in kilograms for the calibration weight. OnWeightChanged raises lower
        /// entries to it, and it stands in wherever a weight is null.
        /// </summary>
        private const double MINIMUM_WEIGHT = 2.5;

        public CalibrationAidBucketVolumePageViewModel(IPageDialogService pageDialogService, INavigationStackService navigationStackService, ICalibrationAidService calibrationAidService,
            IPreferences preferences, IReportService reportService, IOverlayService dialogService, IUnitConverterService unitConverterService) : base(pageDialogService, navigationStackService, reportService)
        {
            this.calibrationAidService = calibrationAidService;
            this.dialogService = dialogService;
            _unitConverterService = unitConverterService;
            this.preferences = preferences;
            this.converter = new NullableDoubleConverter();

            // Its ChangeCommand is attached in InitializeCommands, so taps on step dots reach
            // StepperDotTapped.
            StepperModel = new StepIndicatorViewModel(TranslationLoader.LoadCalibrationAidTranslation("BucketVolume"), 5, 4);

            InitializeLocales();
            // Must run before InitializeViewModels, which reads UnitOfMeasurement for the unit
            // labels and displays the values computed here.
            InitializeVariables();

            InitializeCommands();
            InitializeViewModels();
        }

        private void InitializeLocales()
        {
            PageTitle = TranslationLoader.LoadCalibrationAidTranslation("CalibrationAid");
            ContinueButtonText = TranslationLoader.LoadCalibrationAidTranslation("StartCalibrationAidButton");
            LabelText = TranslationLoader.LoadCalibrationAidTranslation("CalibrationAidBucketVolumeLabelText");
        }

        private void InitializeViewModels()
        {

            var diary = calibrationAidService.GetDiary();

            // Any null along the diary, profile, spreader or configuration chain falls back to the
            // non-hydro preparation list.
            var dialogAlertText = diary?.machineProfile?.spreader?.configuration?.hydro == true ? TranslationLoader.LoadCalibrationAidTranslation("CalibrationAidPreparationListHydro")
            : TranslationLoader.LoadCalibrationAidTranslation("CalibrationAidPreparationList");

            // The continue command only shows the dialog; navigation to the timer page happens
            // when this button is pressed.
            var doneButton = new OverlayCommand(async (o) =>
            {
                await NavigateTo("CalibrationAidTimerPage");
            });

            dialogModel = new DefaultDialogViewModel(
                TranslationLoader.LoadCalibrationAidTranslation("CalibrationAidNotesDialogTitle"),
                dialogAlertText,
                null,
                TranslationLoader.LoadCalibrationAidTranslation("DisplayAlertStartTimer"),
                doneButton
                );
            // Disabled because the volume is derived from the weight or the timer and is never
            // typed in. The unit label is converted from UnitOfMeasurement.
            BucketViewModel = new TextFieldViewModel(MySpreaderIcons.BUCKETVOLUME.ToIconFont(color: ICON_COLOR, size: ICON_SIZE), null, TranslationLoader.LoadCalibrationAidTranslation("MinimalBucketVolume"), new UnitToVolumeConverter().Convert(UnitOfMeasurement, typeof(string), null, null) as string)
            {
                IsEnabled = false
            };

            WeightViewModel = new TextFieldViewModel(MySpreaderIcons.WEIGHT_BUCKET.ToIconFont(color: ICON_COLOR, size: ICON_SIZE), null, TranslationLoader.LoadCalibrationAidTranslation("ExpectedCalibrationWeight"), new UnitToWeightConverter().Convert(UnitOfMeasurement, typeof(string), null, null) as string)
            {
                // Finishing an edit runs OnWeightChanged, which validates the weight and
                // recomputes the volume and time fields.
                TextCompletedCommand = new Command(this.OnWeightChanged)
            };

            TimeViewModel = new TextFieldViewModel(MySpreaderIcons.ABDREHPROBE.ToIconFont(color: ICON_COLOR, size: ICON_SIZE), null, TranslationLoader.LoadCalibrationAidTranslation("CalibrationTime"), returnType: Xamarin.Forms.ReturnType.Next)
            {
                Text = Math.Round(TimeValue ?? 30, 0).ToString(),
                IsEnabled = false,
            };
            // Overwrites the volume and weight texts with the values from InitializeVariables,
            // converted for imperial profiles.
            SetVolumeUiValue(BucketVolumeValue);
            SetWeightUiValue(WeightValue);
        }

        private void InitializeVariables()
        {
            // Starts from the service's least weight and derives the matching volume using the
            // material's weight per liter. It uses 1 when the weight per liter is missing and 2.5
            // kg when no weight comes back.
            WeightValue = calibrationAidService.GetLeastWeight().Item1;
            BucketVolumeValue = CalibrationAidHelper.ConvertKgInLiter(WeightValue ?? MINIMUM_WEIGHT, calibrationAidService.GetDiary().materialFavorite.appFilterElement.weight1L ?? 1);
            // Saved before GetMainTimerTime is queried, and saved again below after the timer may
            // have replaced it.
            calibrationAidService.SaveBucketVolume(BucketVolumeValue.GetValueOrDefault());
            var timeTuple = calibrationAidService.GetMainTimerTime();
            TimeValue = timeTuple.Item1 / 1000;
            // When the second tuple item is set, the volume comes from the timer calculation
            // instead. The weight is then derived back from that volume, so the two stay
            // consistent.
            if (timeTuple.Item2)
            {
                BucketVolumeValue = calibrationAidService.CalcVolumeByTimer();
                WeightValue = CalibrationAidHelper.ConvertLiterInKg(BucketVolumeValue ?? 0, calibrationAidService.GetDiary().materialFavorite.appFilterElement.weight1L ?? 1);
            }
            calibrationAidService.SaveBucketVolume(BucketVolumeValue.GetValueOrDefault());
            // Empty when the diary has no machine profile; the unit label converters then receive
            // an empty string.
            UnitOfMeasurement = calibrationAidService.GetDiary()?.machineProfile?.unitType ?? string.Empty;
        }

        private void InitializeCommands()
        {

            // ObservesProperty makes Prism re-query CanContinue whenever BucketVolumeValue raises
            // a change, so the button stays disabled while the volume is null.
            ContinueButtonCommand = new DelegateCommand(() => { SaveAndContinue(); }, CanContinue)
                .ObservesProperty(() => BucketVolumeValue);

            this.LeftImageCommand = new Command(async () => { await NavigateBack(); });
            this.RightImageCommand = new Command(async () => { await Cancel(); });

            this.StepperModel.ChangeCommand = new AsyncRelayCommand<int>(async (step) => { await StepperDotTapped(step); });
        }

        private bool CanContinue()
        {
            return BucketVolumeValue != null;
        }

        private async Task SaveAndContinue()
        {
            await HandleShowDialog(dialogModel);
        }

        private async Task Cancel()
        {
            // Only an explicit yes clears every step's values and returns to the optimization
            // choice page; any other answer leaves the page as it is.
            var cancelCalibration = await pageDialogService.DisplayAlertAsync(
                TranslationLoader.LoadCalibrationAidTranslation("CancelProcess"),
                TranslationLoader.LoadCalibrationAidTranslation("CalibrationAidCancelProcessDialogMessage"),
                AppResources.DisplayAlertYes,
                AppResources.DisplayAlertNo);

            if (cancelCalibration == true)
            {
                calibrationAidService.ClearAllValues();
                await NavigateTo("ChooseOptimizationPage", null, true);
            }
        }

        /// <summary>
        /// Jumping back to an earlier step clears the values of every step after it, then opens
        /// that step's page. Step 4 is the previous page, so it only clears step five and navigates
        /// back. Any other step number does nothing.
        /// </summary>
        private async Task StepperDotTapped(int step)
        {
            switch (step)
            {
                case 1:
                    //Clear second step
                    calibrationAidService.ClearSecondStepValues();
                    //Clear third step
                    calibrationAidService.ClearThirdStepValues();
                    //Clear fourth step
                    calibrationAidService.ClearFourthStepValues();
                    //Clear fifth step
                    calibrationAidService.ClearFifthStepValues();
                    await NavigateTo("CalibrationAidOperationSelectionPage", null, true);
                    break;
                case 2:
                    //Clear third step
                    calibrationAidService.ClearThirdStepValues();
                    //Clear fourth step
                    calibrationAidService.ClearFourthStepValues();
                    //Clear fifth step
                    calibrationAidService.ClearFifthStepValues();
                    await NavigateTo("CalibrationAidFurtherInformationPage", null, true);
                    break;
                case 3:
                    //Clear fourth step
                    calibrationAidService.ClearFourthStepValues();
                    //Clear fifth step
                    calibrationAidService.ClearFifthStepValues();
                    await NavigateTo("CalibrationAidOpeningVersionPage", null, true);
                    break;
                case 4:
                    //Clear fifth step
                    calibrationAidService.ClearFifthStepValues();
                    await NavigateBack();
                    break;
            }
        }

        private async Task HandleShowDialog(IDialogViewModel dialogViewModel)
        {
            await this.dialogService.ShowOverlay(dialogViewModel);
        }

        /// <summary>
        /// Reads the typed weight in kilograms and clamps it to the minimum. It then derives the
        /// volume and time from it and lets the timer result override both when the service flags
        /// it.
        /// </summary>
        private void OnWeightChanged()
        {
            var newDensityKgPerL = GetWeightUiValue();

            // Stops when the text yields no value or matches the current weight, so completing an
            // unedited field neither recomputes nor re-saves anything.
            if (newDensityKgPerL == null || (WeightValue.HasValue && Math.Abs(newDensityKgPerL.Value - WeightValue.Value) < double.Epsilon)) return;

            // For example, an entry of 1.8 kg is stored as 2.5, and the field is flagged with the
            // minimum weight message, which names the unit label.
            if (newDensityKgPerL < MINIMUM_WEIGHT)
            {
                this.WeightValue = MINIMUM_WEIGHT;

                WeightViewModel.ErrorText = string.Format(TranslationLoader.LoadCalibrationAidTranslation("MinimumCalibrationWeightText"), new UnitToWeightConverter().Convert(UnitOfMeasurement, typeof(string), null, null) as string);
                WeightViewModel.HasError = true;
            }
            else
            {
                this.WeightValue = newDensityKgPerL;
                WeightViewModel.HasError = false;
            }
            // The volume is recomputed from the accepted weight and saved before the timer time is
            // read again.
            BucketVolumeValue = CalibrationAidHelper.ConvertKgInLiter(WeightValue ?? MINIMUM_WEIGHT, calibrationAidService.GetDiary().materialFavorite.appFilterElement.weight1L ?? 1);
            calibrationAidService.SaveBucketVolume(BucketVolumeValue.GetValueOrDefault());
            var timeTuple = calibrationAidService.GetMainTimerTime();
            TimeValue = timeTuple.Item1 / 1000;

            // A set second item hands over to TimerLimitBreached, which replaces both weight and
            // volume with timer-based values.
            if (timeTuple.Item2)
            {
                TimerLimitBreached();
            }
            else
            {
                WeightViewModel.HasError = false;
            }

            // Refreshes the volume and time fields. The weight field text itself is rewritten only
            // inside TimerLimitBreached.
            this.SetVolumeUiValue(BucketVolumeValue);
            TimeViewModel.Text = Math.Round(TimeValue ?? 30, 0).ToString();
            calibrationAidService.SaveBucketVolume(BucketVolumeValue.GetValueOrDefault());
        }

        /// <summary>
        /// Replaces weight and volume with values derived from the timer, using the material's
        /// weight per liter (1 if missing). It then rewrites both fields and shows the timer help
        /// text as the weight field's error.
        /// </summary>
        private void TimerLimitBreached()
        {
            // Calculate volume
            BucketVolumeValue = calibrationAidService.CalcVolumeByTimer();
            // Calculate weight from volume
            WeightValue = CalibrationAidHelper.ConvertLiterInKg(BucketVolumeValue ?? 0, calibrationAidService.GetDiary().materialFavorite.appFilterElement.weight1L ?? 1);

            this.SetWeightUiValue(WeightValue);
            this.SetVolumeUiValue(BucketVolumeValue);

            WeightViewModel.ErrorText = TranslationLoader.LoadCalibrationAidTranslation("MinimumTimerHelpText");
            WeightViewModel.HasError = true;
        }

        /// <summary>
        /// Sets the <see cref="BucketViewModel"/> to the <see cref="BucketVolumeValue"/> with amount converted
        /// corresponding if the unit is metric or imperial
        /// </summary>
        /// <param name="value"></param>
        private void SetVolumeUiValue(double? value)
        {
            // A null volume is sent as a crash report and leaves the field text unchanged rather
            // than showing 0.
            if (value == null)
            {
                this.ReportService.SendCrashReport(new NullReferenceException("bucket volume was null, which is not allowed"));
                return;
            }

            // The displayed number always comes from BucketVolumeValue; the argument only decides
            // the null check above.
            value = BucketVolumeValue;
            var unitOfMeasurement = calibrationAidService.GetDiary().machineProfile;
            // The unit type is compared case-insensitively with the enum's name, so any casing of
            // "Imperial" switches to gallons. A missing machine profile is treated as metric.
            if (unitOfMeasurement?.unitType.Equals(MeasurementSystem.Imperial.ToString(), StringComparison.OrdinalIgnoreCase) == true)
            {
                value = this._unitConverterService.ConvertLiterToGallon(value.GetValueOrDefault());
            }

            // Example: 3 liters on a metric profile gives 3 / 60 * 100 = 5, shown as "5" after
            // rounding to a whole number.
            value = (value / 60) * 100;
            BucketViewModel.Text = Math.Round(value.GetValueOrDefault(), 0).ToString();
        }

        /// <summary>
        /// Sets the <see cref="WeightViewModel"/> to the  given value corresponding if the unit is metric or imperial
        /// </summary>
        /// <param name="value"></param>
        private void SetWeightUiValue(double? value)
        {
            // As in SetVolumeUiValue, the argument is replaced by WeightValue, so the field always
            // shows the stored weight.
            value = WeightValue;
            if (calibrationAidService.GetDiary().machineProfile?.unitType.Equals(MeasurementSystem.Imperial.ToString(), StringComparison.OrdinalIgnoreCase) == true)
            {
                value = this._unitConverterService.ConvertKilogramToPounds(value.GetValueOrDefault());
            }

            // Rounded to two decimals, so 2.456 kg on a metric profile shows as "2.46". On a
            // metric profile a null weight shows the 2.5 minimum.
            WeightViewModel.Text = Math.Round(value ?? MINIMUM_WEIGHT, 2).ToString();
        }

        /// <summary>
        /// Returns the current weight set in the <see cref="WeightViewModel"/> corresponding if the unit is metric or imperial 
        /// </summary>
        private double? GetWeightUiValue()
        {
            // The parsed number is in the unit the field shows: pounds for imperial profiles,
            // kilograms otherwise.
            var uiWeight = (double?)converter.ConvertBack(WeightViewModel.Text, typeof(double?), null, null);

            if (calibrationAidService.GetDiary().machineProfile?.unitType.Equals(MeasurementSystem.Imperial.ToString(), StringComparison.OrdinalIgnoreCase) == true)
            {
                // Here a text that yields no value is converted as 0 pounds instead of being
                // passed on as null.
                uiWeight = this._unitConverterService.ConvertPoundsToKilogram(uiWeight.GetValueOrDefault());
            }

            return uiWeight;
        }
    }
}
