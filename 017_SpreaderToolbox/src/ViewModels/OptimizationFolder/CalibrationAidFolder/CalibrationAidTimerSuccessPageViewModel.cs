using System.Threading.Tasks;
using System.Windows.Input;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using Selviria.IoM.UIFramework.Services;
using CommunityToolkit.Mvvm.Input;
using Prism.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.ViewModels.OptimizationFolder.CalibrationAidFolder.BottomSheets;
using SpreaderToolbox.CalibrationAid.Resx;
using SpreaderToolbox.Resx;
using Xamarin.Forms;

namespace SpreaderToolbox.ViewModels.OptimizationFolder.CalibrationAidFolder
{
    /// <summary>
    /// View model of the calibration aid timer success page.
    /// </summary>
    public class CalibrationAidTimerSuccessPageViewModel : BaseViewModel
    {
        private readonly ICalibrationAidService calibrationAidService;
        private readonly IOverlayService _overlayService;

        private readonly IBottomSheetViewModel enterWeightBottomSheetItem;

        /// <summary>
        /// Initializes a new instance of the <see cref="CalibrationAidTimerSuccessPageViewModel" /> class.
        /// </summary>
        /// <param name="pageDialogService">The page dialog service.</param>
        /// <param name="navigationStackService">The navigation stack service.</param>
        /// <param name="calibrationAidService">The Calibration Aid Service.</param>
        /// <param name="reportService">Sends report errors.</param>
        /// <param name="overlayService">The overlay service.</param>
        public CalibrationAidTimerSuccessPageViewModel(
            IPageDialogService pageDialogService,
            INavigationStackService navigationStackService,
            ICalibrationAidService calibrationAidService,
            IReportService reportService,
            IOverlayService overlayService)
            : base(pageDialogService, navigationStackService, reportService)
        {
            this.calibrationAidService = calibrationAidService;
            _overlayService = overlayService;
            // One sheet view model is created per page and reused on every open, so its state
            // persists between openings. It gets the same calibration aid service, so the weight
            // it collects goes into the same calibration values this page clears on cancel.
            enterWeightBottomSheetItem = new EnterWeightBottomSheetViewModel(navigationStackService, calibrationAidService);

            // Both run in the constructor so that the texts and commands exist before the page
            // binds to this view model.
            InitializeLocales();
            InitializeCommands();
        }

        /// <summary>
        /// Gets or sets the title of the page.
        /// </summary>
        public string PageTitle { get; set; }

        /// <summary>
        /// Gets or sets the title of the showing bottom sheet button.
        /// </summary>
        public string ShowSheetButtonText { get; set; }

        /// <summary>
        /// Gets or sets the title of the label.
        /// </summary>
        public string LabelText { get; set; }

        /// <summary>
        /// Gets the image source for the success icon.
        /// </summary>
        public ImageSource SuccessIconSource => Core.Resources.ResourceLoader.SuccessState;

        /// <summary>
        /// Gets the image source for the left icon.
        /// </summary>
        public ImageSource LeftImageSource => Selviria.IoM.UIFramework.Icons.ARROW_LEFT.ToIconFont();

        /// <summary>
        /// Gets the image source for the right icon.
        /// </summary>
        public ImageSource RightImageSource => Selviria.IoM.UIFramework.Icons.CLOSE.ToIconFont();

        /// <summary>
        /// Gets or sets the showing bottom sheet command.
        /// </summary>
        public ICommand ShowBottomSheetCommand { get; set; }

        /// <summary>
        /// Gets or sets the left command.
        /// </summary>
        public ICommand LeftImageCommand { get; set; }

        /// <summary>
        /// Gets or sets the right command.
        /// </summary>
        public ICommand RightImageCommand { get; set; }

        /// <summary>
        /// Initializes localized resources.
        /// </summary>
        private void InitializeLocales()
        {
            // These texts are read once at construction. The setters raise no change notification,
            // so the values must be in place before the view binds to them.
            PageTitle = TranslationLoader.LoadCalibrationAidTranslation("CalibrationAid");
            ShowSheetButtonText = TranslationLoader.LoadCalibrationAidTranslation("CalibrationAidTimerSuccessPageEnterWeight");
            LabelText = TranslationLoader.LoadCalibrationAidTranslation("CalibrationAidTimerSuccessPageProcesCompleted");
        }

        /// <summary>
        /// Initializes the commands.
        /// </summary>
        private void InitializeCommands()
        {
            // The command awaits ShowOverlay, so its execution spans the overlay being shown.
            ShowBottomSheetCommand = new AsyncRelayCommand(async () => await _overlayService.ShowOverlay(enterWeightBottomSheetItem));
            // Going back to the bucket volume step keeps the stored calibration values, unlike
            // cancelling.
            LeftImageCommand = new Command(async () => await NavigateTo("CalibrationAidBucketVolumePage"));
            // Cancelling asks for confirmation first, because it discards all collected
            // calibration values.
            RightImageCommand = new Command(async () => await Cancel());
        }

        /// <summary>
        /// Cancels the calibration aid process.
        /// </summary>
        private async Task Cancel()
        {
            // DisplayAlertAsync returns true only for the Yes button; answering No or dismissing
            // the dialog leaves the calibration values and the page unchanged.
            if (await pageDialogService.DisplayAlertAsync(
                    TranslationLoader.LoadCalibrationAidTranslation("CancelProcess"),
                    TranslationLoader.LoadCalibrationAidTranslation("CalibrationAidCancelProcessDialogMessage"),
                    AppResources.DisplayAlertYes,
                    AppResources.DisplayAlertNo))
            {
                // Values are cleared only when the user confirms with the Yes button, and before
                // navigating, so the optimization choice page never sees a half-finished
                // calibration.
                calibrationAidService.ClearAllValues();
                await NavigateTo("ChooseOptimizationPage");
            }
        }
    }
}
