/*
 * Code-behind for a XAML-defined content view whose markup is compiled ahead of time.
 */
using SpreaderToolbox.Models.UI.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiaryCarouselView : ContentView
    {
        public DiaryCarouselView()
        {
            // Loads the child elements declared in the XAML; without it the view stays empty.
            InitializeComponent();
        }
    }
}
