/*
 * Code-behind for a settings page, with XAML compiled at build time, whose constructor only loads
 * its markup.
 */
#nullable disable
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SpreaderToolbox.ViewModels.SettingsFolder;

namespace SpreaderToolbox.Views.SettingsFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectCurrentEnvironmentPage : BaseContentPage
    {
        public SelectCurrentEnvironmentPage()
        {
            // Builds the controls declared in the paired XAML, so they are null until this runs.
            InitializeComponent();
        }
    }
}
