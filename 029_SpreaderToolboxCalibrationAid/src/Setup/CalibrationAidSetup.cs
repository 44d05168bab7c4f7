using SpreaderToolbox.CalibrationAid.Services;
using SpreaderToolbox.CalibrationAid.ViewModels.Pages;
using SpreaderToolbox.CalibrationAid.Views.Pages;
using SpreaderToolbox.Core.Setup;

namespace SpreaderToolbox.CalibrationAid.Setup
{
    /// <summary>
    /// Registers the calibration aid's slider page and navigation service; the flow's pages are
    /// registered by the app.
    /// </summary>
    public class CalibrationAidSetup : MySpreaderSetup
    {
        public CalibrationAidSetup(MySpreaderSetup setup) : base(setup)
        {
        }

        internal CalibrationAidSetup SetupCalibrationAid()
        {
            RegisterForNavigation<CalibrationAidFeatureSliderPage, CalibrationAidFeatureSliderViewModel>();
            RegisterSingleton<ICalibrationAidNavigationService, CalibrationAidNavigationService>();
            return this;
        }
    }

    public static class CalibrationAidSetupExtensions
    {
        public static CalibrationAidSetup WithCalibrationAid(this MySpreaderSetup setup)
        {
            // Registration happens at this call; the returned setup lets further calls be chained.
            return new CalibrationAidSetup(setup).SetupCalibrationAid();
        }
    }
}
