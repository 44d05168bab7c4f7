/*
 * Code-behind for a disclaimer page whose content is declared in XAML that is compiled at build
 * time.
 */
using Xamarin.Forms;
using SpreaderToolbox.ViewModels;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace SpreaderToolbox.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DisclaimerPage : BaseContentPage
    {
        public DisclaimerPage()
        {
            // Builds the XAML-declared elements, so named controls are null until this call runs.
            InitializeComponent();
        }
    }
}
