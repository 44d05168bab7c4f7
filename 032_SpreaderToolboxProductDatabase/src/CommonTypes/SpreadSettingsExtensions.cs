/*
 * Adds an extension that gives a spread setting a normal-spreading object, creating a new one only
 * when the field is null, so callers can then write into it without a null check.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies;

namespace SpreaderToolbox.ProductDatabase.CommonTypes
{
    public static class SpreadSettingsExtensions
    {
        public static void EnsureNormalSpreading(this SpreadSetting spreadSetting)
        {
            if (spreadSetting.normalSpreading is null)
            {
                spreadSetting.normalSpreading = new NormalSpreading();
            }
        }
    }
}
