/*
 * Code-behind for a page whose layout comes wholly from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.BluetoothFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RechtlichePage : BaseContentPage
    {
        public RechtlichePage()
        {
            // Creates the XAML-declared controls when the page is constructed.
            InitializeComponent();
        }
    }
}
