/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.CalibrationAid.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalibrationAidFeatureSliderPage : ContentPage
    {
        public CalibrationAidFeatureSliderPage()
        {
            // Builds the controls declared in XAML; they are null until this runs.
            InitializeComponent();
        }
    }
}
