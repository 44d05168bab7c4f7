/*
 * Code-behind for a Frame subclass whose appearance comes entirely from its XAML.
 */
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoundedCornerFrame : Xamarin.Forms.Frame
    {
        public RoundedCornerFrame()
        {
            // Applies the compiled XAML markup to this instance.
            InitializeComponent();
        }
    }
}
