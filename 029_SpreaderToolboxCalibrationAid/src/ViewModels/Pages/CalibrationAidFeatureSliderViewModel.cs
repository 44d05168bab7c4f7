using System.Threading.Tasks;
using Prism.Navigation;
using Selviria.IoM.UIFramework.Services;
using Selviria.IoM.UIFramework.Svg;
using SpreaderToolbox.CalibrationAid.Resx;
using SpreaderToolbox.CalibrationAid.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Core.ViewModels;
using SpreaderToolbox.Core.XmlParser;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;

namespace SpreaderToolbox.CalibrationAid.ViewModels.Pages
{
    /// <summary>
    /// Feature intro slider for the calibration aid; its button continues to the page named by the
    /// "pageName" navigation parameter.
    /// </summary>
    public class CalibrationAidFeatureSliderViewModel : MySpreaderBaseFeatureSliderViewModel, INavigatedAware
    {
        /// <summary>
        /// Target used when navigation brings no page name.
        /// </summary>
        private string pageName = CalibrationAidNavigationService.FirstPage;

        protected override string XmlFilename => "SpreaderToolbox.CalibrationAid.Resources.calibration_aid_slider.xml";
        /// <summary>
        /// Read by the base constructor for the navigation bar, before this class's constructor
        /// body runs, so it must not depend on instance fields.
        /// </summary>
        protected override string Title => TranslationLoader.LoadCalibrationAidTranslation("CalibrationAid");
        protected override string ButtonText => TranslationLoader.LoadCalibrationAidTranslation("StartCalibrationAidButton");

        public CalibrationAidFeatureSliderViewModel(IReportService reportService, IXmlParserService xmlParserService, INavigationStackService navigationStackService, IDeviceDisplay deviceDisplay, IBulletinParsingService bulletinParsingService) : base(reportService, xmlParserService, navigationStackService, deviceDisplay, bulletinParsingService)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // A missing parameter keeps the current target: the default or the name from an
            // earlier navigation.
            pageName = parameters.GetValue<string>(CalibrationAidNavigationService.PageNameParameter) ?? pageName;
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        protected override ImageSource LoadImage(int index, Size imageSize)
        {
            // Index is the zero-based slide position, so the first slide uses
            // calibration-aid-0.svg from this assembly.
            return SvgImageSource.Create($"FeatureSlider.calibration-aid-{index}.svg", imageSize, assembly: this.GetType().Assembly);
        }

        protected override Task GoToFeaturePage()
        {
            // The target is read when the button is pressed, so the latest OnNavigatedTo wins.
            return NavigationStackService.NavigateTo(pageName);
        }
    }
}
