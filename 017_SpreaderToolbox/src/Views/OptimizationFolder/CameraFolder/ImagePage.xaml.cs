/*
 * Sizes the scroll container to the image view's height each time that view finishes drawing, so
 * the scroll area follows the drawn image.
 */
using SpreaderToolbox.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.OptimizationFolder.CameraFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImagePage : BaseContentPage
    {
        public ImagePage()
        {
            InitializeComponent();
            // Subscribed after InitializeComponent, because the XAML-named view exists only once
            // that call has run.
            EasycheckImageView.DrawingFinished += (sender, args) =>
            {
                Scroll.HeightRequest = EasycheckImageView.Height;
            };
        }
    }
}
