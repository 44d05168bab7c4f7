/*
 * Code-behind for a XAML page based on BaseContentPage, whose constructor only loads the compiled
 * layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.UserFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MaterialAndConfigurationPage : BaseContentPage
    {
        public MaterialAndConfigurationPage()
        {
            // Builds the controls declared in the XAML; they don't exist until this call runs.
            InitializeComponent();
        }
    }
}
