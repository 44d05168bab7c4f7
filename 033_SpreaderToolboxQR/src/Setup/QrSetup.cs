/*
 * Extends an existing setup with the QR module. The constructor hands the given setup to the base
 * class, and SetupQr registers the scanner and slider pages with their view models, along with
 * three service bindings.
 */
using SpreaderToolbox.Core.Setup;
using SpreaderToolbox.QR.Services;
using SpreaderToolbox.QR.ViewModels.Pages;
using SpreaderToolbox.QR.Views.Pages;

namespace SpreaderToolbox.QR.Setup
{
    public class QrSetup : MySpreaderSetup
    {
        public QrSetup(MySpreaderSetup setup) : base(setup)
        {
        }

        internal QrSetup SetupQr()
        {
            RegisterForNavigation<ScannerPage, ScannerPageViewModel>();
            RegisterForNavigation<QrCodeFeatureSliderPage, QrCodeFeatureSliderPageViewModel>();
            
            RegisterSingleton<IQrNavigationService, QrNavigationService>();
            RegisterSingleton<IQrService, QrService>();
            RegisterSingleton<IFertilizerSettingService, FertilizerSettingService>();
            
            // Returning the same instance lets callers keep chaining further setup calls.
            return this;
        }
    }
}
