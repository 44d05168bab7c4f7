/*
 * Code-behind for a BoxView subclass whose appearance comes entirely from its XAML.
 */
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeparatorView : Xamarin.Forms.BoxView
    {
        public SeparatorView()
        {
            // Applies the compiled XAML markup to this instance.
            InitializeComponent();
        }
    }
}
