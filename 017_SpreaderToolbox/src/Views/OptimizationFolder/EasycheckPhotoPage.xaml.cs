/*
 * Defines a compiled XAML page tagged with the Easycheck feature; its constructor loads the
 * markup, then reads the main display's metrics.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models.Features;

namespace SpreaderToolbox.Views.OptimizationFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [FeatureAttribute(FeatureType.Easycheck)]
    public partial class EasycheckPhotoPage : BaseContentPage
    {
        double width;
        double height;

        public EasycheckPhotoPage()
        {
            // Creates the XAML-defined controls before any later constructor code runs.
            InitializeComponent();

            var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;

        }
    }
}
