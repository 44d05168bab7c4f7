/*
 * Xamarin.Forms page whose constructor only builds the layout declared in its XAML, which is
 * compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OnlineMonitoringLegendPage : BaseContentPage
	{
		public OnlineMonitoringLegendPage()
		{
			InitializeComponent();
		}
	}
}
