/*
 * Code-behind for a StackLayout whose compiled XAML content InitializeComponent loads when the
 * view is built.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.CustomViews.QRViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InnerQrView : StackLayout
    {
        public InnerQrView()
        {
            InitializeComponent();
        }
    }
}
