/*
 * Code-behind for a Frame custom view; construction only loads its compiled XAML layout.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.CustomViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EasyMixBarWLabel : Frame
	{
		public EasyMixBarWLabel()
		{
			InitializeComponent();
		}
	}
}
