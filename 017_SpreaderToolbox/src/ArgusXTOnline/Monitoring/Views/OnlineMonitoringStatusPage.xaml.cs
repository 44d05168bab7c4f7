using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OnlineMonitoringStatusPage : BaseContentPage
	{
		/// <summary>
		/// Compiled XAML bindings expect an OnlineMonitoringStatusPageViewModel as binding context.
		/// </summary>
		public OnlineMonitoringStatusPage()
		{
			InitializeComponent();
		}
	}
}
