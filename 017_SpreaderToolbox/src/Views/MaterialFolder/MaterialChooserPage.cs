/*
 * Page code-behind whose constructor runs the base setup, then loads its build-compiled XAML.
 */
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.MaterialFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MaterialChooserPage : BaseContentPage
    {

        public MaterialChooserPage() : base()
        {
            // Creates the controls declared in the XAML, so they exist only after this call.
            InitializeComponent();
        }
    }
}
