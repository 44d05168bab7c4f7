/*
 * Page code-behind whose constructor loads its build-time-compiled XAML layout.
 */
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.UserFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountDetailsPage : BaseContentPage
    {
        public AccountDetailsPage()
        {
            // Named XAML elements stay null until this runs.
            InitializeComponent();
        }
    }
}
