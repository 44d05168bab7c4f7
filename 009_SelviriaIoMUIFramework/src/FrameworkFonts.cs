/*
 * Holds string constants naming the framework's fonts, including the icon font.
 */
namespace Selviria.IoM.UIFramework;

public static class FrameworkFonts
{
    public const string ICON_FONT_NAME = "UIFrameworkIcons";
    public const string AMAVIBIO = "amavibio";
}
