/*
 * Code-behind for a StackLayout whose content is declared in its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.CustomViews.UserViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QrDetailView : StackLayout
    {
        public QrDetailView()
        {
            // Builds the XAML-declared children, so any code that touches them must come after
            // this call.
            InitializeComponent();
        }
    }
}
