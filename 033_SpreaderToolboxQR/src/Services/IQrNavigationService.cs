/*
 * Navigation entry points for the QR feature slider and the scanner page.
 */
using System.Threading.Tasks;

namespace SpreaderToolbox.QR.Services
{
	public interface IQrNavigationService
	{
		Task ShowFeatureSlider();

		Task GoToScannerPage();
	}
}
