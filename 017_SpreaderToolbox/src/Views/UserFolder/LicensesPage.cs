/*
 * Code-behind for a XAML page derived from BaseContentPage; its constructor only builds the
 * controls declared in the compiled markup.
 */
using SpreaderToolbox.ViewModels.UserFolder;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.UserFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LicensesPage : BaseContentPage
    {
        public LicensesPage()
        {
            InitializeComponent();
        }
    }
}
