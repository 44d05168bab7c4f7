/*
 * Routes QR navigation through the navigation stack. On the first request it shows the feature
 * slider instead of the scanner, tracked by a stored preference flag.
 */
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Core.Interfaces;
using System.Threading.Tasks;

namespace SpreaderToolbox.QR.Services
{
	public class QrNavigationService : IQrNavigationService
	{
		private readonly INavigationStackService navigationStackService;
		private readonly IPropertyService preferences;

		public QrNavigationService(INavigationStackService navigationStackService, IPropertyService preferences)
		{
			this.navigationStackService = navigationStackService;
			this.preferences = preferences;
		}

		public async Task GoToScannerPage()
		{
			if (preferences.LoadBoolValue("feature_slider_qr_shown"))
			{
				await navigationStackService.NavigateTo("ScannerPage");
			}
			else
			{
				// The flag is stored before the slider opens, so every later call goes straight to
				// the scanner.
				await preferences.StoreBoolValue("feature_slider_qr_shown", true).ConfigureAwait(true);
				await ShowFeatureSlider().ConfigureAwait(false);
			}
		}

		public Task ShowFeatureSlider()
		{
			return navigationStackService.NavigateTo("/QrCodeFeatureSliderPage");
		}
	}
}
