/*
 * Code-behind for a compiled-XAML Xamarin.Forms content view that only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SpreaderToolbox.ViewModels;

namespace SpreaderToolbox.Views.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MaterialListSmallItem : ContentView
    {
		
        public MaterialListSmallItem()
        {
            // Builds the children declared in the XAML; without this call the view stays empty.
            InitializeComponent();
		}
	}
}
