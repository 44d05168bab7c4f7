using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Views
{
	// Loaded at run time: XamlC cannot compile the x:Static values of the byte-backed enums the
	// page maps to texts.
	[XamlCompilation(XamlCompilationOptions.Skip)]
	public partial class OnlineMonitoringStatusPage : BaseContentPage
	{
		/// <summary>
		/// The XAML bindings expect an OnlineMonitoringStatusPageViewModel as binding context.
		/// </summary>
		public OnlineMonitoringStatusPage()
		{
			InitializeComponent();
		}
	}
}
