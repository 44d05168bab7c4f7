/*
 * Code-behind for a build-time-compiled XAML resource dictionary, populated when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StyleSwitch : ResourceDictionary
	{
		public StyleSwitch()
		{
			// Without this call the dictionary holds no entries.
			InitializeComponent();
		}
	}
}
