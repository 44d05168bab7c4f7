/*
 * Settings page that lists feature descriptions, each a titled illustration that opens that
 * feature's introduction slider when clicked. The constructor builds the navigation bar, whose
 * left arrow runs the base NavigateBack. It also builds a fixed list of two items, whose click
 * commands call the calibration aid and QR navigation services. Nothing changes after
 * construction, and the handlers only return the services' tasks.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels.NavigationBar;
using CommunityToolkit.Mvvm.Input;
using Prism.Services;
using SpreaderToolbox.CalibrationAid.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Resources;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.QR.Services;
using SpreaderToolbox.Resx;
using SpreaderToolbox.ViewModels.ItemViewModels;

namespace SpreaderToolbox.ViewModels.SettingsFolder
{
    public class FeatureDescriptionsPageViewModel : BaseViewModel
    {
        private readonly IQrNavigationService qrNavigationService;
        private readonly ICalibrationAidNavigationService calibrationAidNavigationService;

        public INavigationBarViewModel NavigationBarViewModel { get; }

        public IReadOnlyList<FeatureDescriptionItemViewModel> Features { get; }

        public FeatureDescriptionsPageViewModel(IPageDialogService pageDialogService, INavigationStackService navigationStackService, IReportService reportService, IQrNavigationService qrNavigationService, ICalibrationAidNavigationService calibrationAidNavigationService) : base(pageDialogService, navigationStackService, reportService)
        {
            this.qrNavigationService = qrNavigationService;
            this.calibrationAidNavigationService = calibrationAidNavigationService;
            NavigationBarViewModel = new NavigationBarViewModel(AppResources.Settings_Support_FeatureDescriptions)
            {
                LeadingCommand = new AsyncRelayCommand(NavigateBack),
                LeadingImageSource = Selviria.IoM.UIFramework.Icons.ARROW_LEFT.ToIconFont()
            };

            // The list is fixed at construction and exposed as read-only, so Features offers no
            // way to add or remove items later.
            Features = new List<FeatureDescriptionItemViewModel>()
            {
                new FeatureDescriptionItemViewModel(AppResources.CalibrationAid, ResourceLoader.FeatureDatasheetCalibrationAidIllustration)
                {
                    // Each ClickCommand wraps a handler that returns the service's Task directly
                    // rather than awaiting it inside the handler.
                    ClickCommand = new AsyncRelayCommand(HandleCalibrationAidFeatureDescriptionClick),
                },
                new FeatureDescriptionItemViewModel(AppResources.ScanDatasheet , ResourceLoader.FeatureDatasheetQrIllustration)
                {
                    ClickCommand = new AsyncRelayCommand(HandleQrFeatureDescriptionClick),
                }
            };
        }

        /// <summary>
        /// Passes the literal page name "ChooseOptimizationPage" to the calibration aid slider,
        /// while the QR slider below takes no argument.
        /// </summary>
        private Task HandleCalibrationAidFeatureDescriptionClick()
        {
            return calibrationAidNavigationService.ShowFeatureSlider("ChooseOptimizationPage");
        }

        private Task HandleQrFeatureDescriptionClick()
        {
            return qrNavigationService.ShowFeatureSlider();
        }
    }
}
