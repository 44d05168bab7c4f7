/*
 * Code-behind for a XAML-compiled settings page built on BaseContentPage.
 */
namespace SpreaderToolbox.Views.SettingsFolder
{
	using Xamarin.Forms.Xaml;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SettingsPage : BaseContentPage
	{
		public SettingsPage() : base()
		{
			// Builds the XAML-declared controls; without it the page stays empty.
			this.InitializeComponent();
		}
	}
}
