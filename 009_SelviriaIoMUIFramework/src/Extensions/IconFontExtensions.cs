using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.Extensions
{
    public static class IconFontExtensions
    {
        public const double DEFAULT_SIZE = 24d;

        /// <summary>
        /// Turns a glyph of an icon font into an image source. Without a font the framework's icon
        /// font is used, without a color the primary color.
        /// </summary>
        public static ImageSource ToIconFont(this string glyph, string iconFont = FrameworkFonts.ICON_FONT_NAME, Color? color = null, double size = DEFAULT_SIZE)
            => new FontImageSource
            {
                Glyph = glyph,
                FontFamily = iconFont ?? FrameworkFonts.ICON_FONT_NAME,
                Color = color ?? Colors.Primary,
                Size = size
            };
    }
}
