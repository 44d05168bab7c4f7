/*
 * Code-behind pairing a XAML resource dictionary with its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
	public partial class StyleTextButton : global::Xamarin.Forms.ResourceDictionary
	{
		public StyleTextButton()
		{
			// Without this call the dictionary stays empty.
			InitializeComponent();
		}
	}
}
