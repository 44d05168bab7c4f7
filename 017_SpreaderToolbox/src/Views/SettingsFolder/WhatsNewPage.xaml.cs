/*
 * Code-behind for a Xamarin.Forms content page whose layout is defined in XAML compiled at build
 * time.
 */
using System.Runtime.CompilerServices;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.NavigationBar;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.SettingsFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WhatsNewPage : ContentPage
    {
        public WhatsNewPage()
        {
            // Builds the page from its compiled XAML, so any setup added to this constructor must
            // come after this call.
            InitializeComponent();
        }
    }
}
