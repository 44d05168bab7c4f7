using System.Globalization;
using System.Resources;

namespace SpreaderToolbox.CalibrationAid.Resx
{
    /// <summary>
    /// Texts of the calibration aid, by key, in the current UI culture.
    /// </summary>
    public static class TranslationLoader
    {
        private static readonly ResourceManager ResourceManager =
            new ResourceManager("SpreaderToolbox.CalibrationAid.Resx.AppResources", typeof(TranslationLoader).Assembly);

        public static string LoadCalibrationAidTranslation(string key)
        {
            return ResourceManager.GetString(key, CultureInfo.CurrentUICulture);
        }
    }
}
