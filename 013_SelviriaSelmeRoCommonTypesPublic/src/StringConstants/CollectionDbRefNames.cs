/*
 * Collection name strings. Because they are consts, their values are copied into calling code, so
 * changing one requires rebuilding those callers.
 */
namespace Selviria.SelmeRo.CommonTypes.Public.StringConstants
{
    public static class CollectionDbRefNames
    {
        public const string SpreadSetting = "spreadSetting";
        public const string SpreadSettingExtension = "spreadSettingExtension";
        public const string MaterialTest = "materialTest";
        public const string SpreadTest = "spreadTest";
    }
}
