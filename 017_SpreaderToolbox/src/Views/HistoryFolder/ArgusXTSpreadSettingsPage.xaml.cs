/*
 * Code-behind for a compiled XAML page whose constructor only builds its markup-defined controls.
 */
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.HistoryFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArgusXTSpreadSettingsPage : BaseContentPage
    {
        public ArgusXTSpreadSettingsPage()
        {
            // Creates the controls declared in the page's XAML.
            this.InitializeComponent();
        }
    }
}
