/*
 * Keeps an obsolete alias that points at FrameworkFonts.ICON_FONT_NAME.
 */
using System;

namespace Selviria.IoM.UIFramework;

public static class IconFont
{
    [Obsolete($"Use {nameof(FrameworkFonts)}.{nameof(FrameworkFonts.ICON_FONT_NAME)} instead")]
    public const string NAME = FrameworkFonts.ICON_FONT_NAME;
}
