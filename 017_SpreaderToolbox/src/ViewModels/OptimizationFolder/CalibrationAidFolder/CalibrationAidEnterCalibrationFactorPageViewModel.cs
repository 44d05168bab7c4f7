/*
 * Collects the calibration factor for the calibration aid. Text changes in the field are parsed
 * into CalibrationFactorValue, and the continue button is enabled only while that value is
 * non-null. Continuing stores the factor with the service and opens the result page. Cancel asks
 * for confirmation before clearing every value. Step-dot taps clear the values of later steps
 * before navigating to the tapped step.
 */
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels;
using CommunityToolkit.Mvvm.Input;
using Prism.Commands;
using Prism.Services;
using SpreaderToolbox.Converter;
using SpreaderToolbox.CalibrationAid.Resx;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Resx;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SpreaderToolbox.ViewModels.OptimizationFolder.CalibrationAidFolder
{
    public class CalibrationAidEnterCalibrationFactorPageViewModel : BaseViewModel
    {
        private readonly ICalibrationAidService calibrationAidService;

        /// <summary>
        /// Turns the field text into the nullable double held in CalibrationFactorValue.
        /// </summary>
        private NullableDoubleConverter converter;

        public string PageTitle { get; set; }
        public string ContinueButtonText { get; set; }
        public string CalibrationFactorLabelText { get; set; }

        private double? calibrationFactorValue;

        public double? CalibrationFactorValue
        {
            get { return calibrationFactorValue; }
            set { SetProperty(ref calibrationFactorValue, value); }
        }

        /// <summary>
        /// Creates a new image source from the embedded resource on every read; it is read when the
        /// text field is built.
        /// </summary>
        public ImageSource CalibrationFactorIcon => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_kalibrierfaktor.png");
        public string TerminalFoundLabelText { get; set; }
        public string LabelText { get; set; }

        public IStepIndicatorViewModel StepperModel { get; }

        public ImageSource LeftImageSource => Icons.ARROW_LEFT.ToIconFont();
        public ImageSource RightImageSource => Icons.CLOSE.ToIconFont();

        public ICommand ContinueButtonCommand { get; set; }
        public ICommand LeftImageCommand { get; set; }
        public ICommand RightImageCommand { get; set; }

        public ITextFieldViewModel CalFactorViewModel { get; set; }


        public CalibrationAidEnterCalibrationFactorPageViewModel(IPageDialogService pageDialogService, INavigationStackService navigationStackService,
            ICalibrationAidService calibrationAidService, IReportService reportService) : base(pageDialogService, navigationStackService, reportService)
        {
            this.calibrationAidService = calibrationAidService;

            // Its ChangeCommand is attached in InitializeCommands, routing step-dot taps to
            // StepperDotTapped.
            StepperModel = new StepIndicatorViewModel(TranslationLoader.LoadCalibrationAidTranslation("EnterCalibrationFactor"), 5, 4);
            converter = new NullableDoubleConverter();


            // Must run first, because InitializeViewModels uses CalibrationFactorLabelText as the
            // field's label.
            InitializeLocales();
            InitializeCommands();
            InitializeViewModels();
        }

        private void InitializeLocales()
        {
            PageTitle = TranslationLoader.LoadCalibrationAidTranslation("CalibrationAid");
            ContinueButtonText = AppResources.NextButton;
            TerminalFoundLabelText = TranslationLoader.LoadCalibrationAidTranslation("TerminalFound");
            LabelText = TranslationLoader.LoadCalibrationAidTranslation("ContinueWithCalibrationTestOnYourTerminal");
            CalibrationFactorLabelText = AppResources.CalFaktor;
        }

        private void InitializeCommands()
        {
            // ObservesProperty re-evaluates CanContinue on each CalibrationFactorValue change, so
            // the button follows the parsed field text.
            ContinueButtonCommand = new DelegateCommand(async () => { await SaveAndContinue(); }, CanContinue)
                .ObservesProperty(() => CalibrationFactorValue);

            this.LeftImageCommand = new Command(async () => { await NavigateBack(); });
            this.RightImageCommand = new Command(async () => { await Cancel(); });

            this.StepperModel.ChangeCommand = new AsyncRelayCommand<int>(async (step) => { await StepperDotTapped(step); });
        }

        private void InitializeViewModels()
        {
            // The text-changed command keeps CalibrationFactorValue in step with what is typed.
            CalFactorViewModel = new TextFieldViewModel(CalibrationFactorIcon, null, CalibrationFactorLabelText)
            {
                TextChangedCommand = new Command(this.OnCalFactorChanged)
            };
        }

        private void OnCalFactorChanged()
        {
            // Replaces the stored factor on every change, so clearing the field also clears the
            // value and disables continuing.
            CalibrationFactorValue = (double?)this.converter.ConvertBack(CalFactorViewModel.Text, typeof(double?), null, null);
        }

        private bool CanContinue()
        {
            return CalibrationFactorValue != null;
        }

        private async Task SaveAndContinue()
        {
            // The factor is stored with the service before navigating to the result page.
            calibrationAidService.SetCalibrationFactor(CalibrationFactorValue);

            await NavigateTo("CalibrationAidResultPage");
        }

        private async Task Cancel()
        {
            // Only an explicit yes clears all calibration aid values and returns to the
            // optimization choice page; any other answer keeps the page open.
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
        /// Jumping back to an earlier step clears the values from the step after it up to step
        /// four, then opens that step's page. Step 4 navigates back without clearing anything. Step
        /// 1 navigates without the extra arguments the other cases pass, and no case clears
        /// fifth-step values.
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
                    await NavigateTo("CalibrationAidOperationSelectionPage");
                    break;
                case 2:
                    //Clear third step
                    calibrationAidService.ClearThirdStepValues();
                    //Clear fourth step
                    calibrationAidService.ClearFourthStepValues();
                    await NavigateTo("CalibrationAidFurtherInformationPage", null, true);
                    break;
                case 3:
                    //Clear fourth step
                    calibrationAidService.ClearFourthStepValues();
                    await NavigateTo("CalibrationAidOpeningVersionPage", null, true);
                    break;
                case 4:
                    await NavigateBack();
                    break;
            }
        }


    }
}
