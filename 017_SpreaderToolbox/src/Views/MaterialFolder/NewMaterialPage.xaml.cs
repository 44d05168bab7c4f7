/*
 * Code-behind for a Xamarin.Forms page whose XAML markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.MaterialFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewMaterialPage : BaseContentPage
    {
        public NewMaterialPage()
        {
            // Builds the controls defined in the page's XAML.
            InitializeComponent();
        }
    }
}
