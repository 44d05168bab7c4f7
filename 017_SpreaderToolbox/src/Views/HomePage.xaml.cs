/*
 * Home page code-behind whose constructor loads its XAML layout, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomePage : BaseContentPage
	{
		public HomePage()
		{
			InitializeComponent();
		}
	}
}
