using System.Threading.Tasks;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;

namespace SpreaderToolbox.Services.System
{
    public class QrService : IQrService
    {
        /// <summary>
        /// Returns an empty result; no code is scanned
        /// </summary>
        /// <returns></returns>
        public async Task<string> ScanAsync()
        {
            // Callers get an empty string on every call. The method has no await, so it completes
            // synchronously.
            return "";
        }
    }
}
