/*
 * Code-behind for a StackLayout whose children are defined in its XAML, compiled at build time.
 */
using SpreaderToolbox.ViewModels.ItemViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArgusXtTextItemView : StackLayout
    {
        public ArgusXtTextItemView()
        {
            // Builds the XAML-defined children; without this call the layout stays empty.
            InitializeComponent();
        }
    }
}
