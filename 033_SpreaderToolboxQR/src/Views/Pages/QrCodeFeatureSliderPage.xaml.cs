/*
 * A XAML page whose code-behind only loads its compiled markup and adds no logic of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.QR.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QrCodeFeatureSliderPage : ContentPage
    {
        public QrCodeFeatureSliderPage()
        {
            InitializeComponent();
        }
    }
}
