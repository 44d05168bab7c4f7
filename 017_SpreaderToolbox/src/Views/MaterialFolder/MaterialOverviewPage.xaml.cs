/*
 * Code-behind for a Xamarin.Forms page that defines no behavior of its own beyond loading its
 * compiled XAML.
 */
using SpreaderToolbox.ViewModels.MaterialFolder;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.MaterialFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MaterialOverviewPage : BaseContentPage
    {
        public MaterialOverviewPage()
        {
            // Builds the controls declared in XAML, so fields named in the markup stay null until
            // this runs.
            InitializeComponent();
        }
    }
}
