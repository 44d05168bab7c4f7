/*
 * Supplies the QR-specific parts of a feature slider whose behaviour lives in the base view model:
 * the embedded XML resource naming its content, the title and button text, one SVG image per slide
 * index, and where the button leads.
 */
using System.Reflection;
using System.Threading.Tasks;
using Selviria.IoM.UIFramework.Services;
using Selviria.IoM.UIFramework.Svg;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Core.ViewModels;
using SpreaderToolbox.Core.XmlParser;
using SpreaderToolbox.QR.Resx;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;

namespace SpreaderToolbox.QR.ViewModels.Pages
{
    public class QrCodeFeatureSliderPageViewModel : MySpreaderBaseFeatureSliderViewModel
    {
        protected override string XmlFilename => "SpreaderToolbox.QR.Resources.qr_code_slider.xml";
        protected override string Title => AppResources.Qr_FeatureSlider_Title;
        protected override string ButtonText => AppResources.Qr_FeatureSlider_ButtonText;
        public QrCodeFeatureSliderPageViewModel(IReportService reportService, IXmlParserService xmlParserService, INavigationStackService navigationStackService, IDeviceDisplay deviceDisplay, IBulletinParsingService bulletinParsingService) : base(reportService, xmlParserService, navigationStackService, deviceDisplay, bulletinParsingService)
        {

        }

        protected override ImageSource LoadImage(int index, Size imageSize)
        {
            // Index 2, for example, yields FeatureSlider.qr-code-2.svg.
            string imageFileName = $"FeatureSlider.qr-code-{index}.svg";
            // The image is looked up in the assembly of the runtime type and created at the
            // requested size.
            return SvgImageSource.Create(imageFileName, imageSize, assembly: this.GetType().Assembly);
        }

        protected override Task GoToFeaturePage()
        {
            // Opens the scanner page registered by QrSetup.
            return NavigationStackService.NavigateTo("/ScannerPage");
        }
    }
}
