/*
 * Code-behind for a page whose content is declared entirely in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.BluetoothFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LicensesPage : BaseContentPage
    {
        public LicensesPage()
        {
            // Builds the controls declared in the matching XAML file.
            InitializeComponent();
        }
    }
}
