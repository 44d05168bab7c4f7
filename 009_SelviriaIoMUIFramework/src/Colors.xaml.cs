/*
 * Exposes the app's palette as static Color properties, each resolved on every read by looking up
 * a string key in the current application's resources. The constructor loads this dictionary's
 * XAML entries; the static properties resolve only once those entries are reachable from
 * Application.Current.Resources, and otherwise NamedColor throws.
 */
using System;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework
{
    public partial class Colors : ResourceDictionary
    {
        public Colors()
        {
            InitializeComponent();
        }

        /// <summary>
        /// No value is cached, so each read repeats the dictionary lookup.
        /// </summary>
        public static Color Primary => NamedColor("ColorPrimary");
        public static Color PrimaryDark => NamedColor("ColorPrimaryDark");
        public static Color Green => NamedColor("ColorGreen");
        public static Color FontPrimary => NamedColor("ColorFontPrimary");
        public static Color FontSecondary => NamedColor("ColorFontSecondary");
        public static Color FontWhite => NamedColor("ColorFontWhite");
        
        /// <summary>
        /// Delegates to BackgroundLight, so both names resolve the same resource key.
        /// </summary>
        [Obsolete("Use BackgroundLight instead")]
        public static Color AppBackground => BackgroundLight;
        public static Color Divider => NamedColor("ColorDivider");
        public static Color Error => NamedColor("ColorError");
        public static Color LiquidWater => NamedColor("ColorLiquidWater");
        public static Color LiquidToxic => NamedColor("ColorLiquidToxic");
        public static Color LiquidNeutral => NamedColor("ColorLiquidNeutral");
        public static Color PrimaryRippleEffect => NamedColor("ColorPrimaryRippleEffect");
        public static Color SecondaryRippleEffect => NamedColor("ColorSecondaryRippleEffect");
        public static Color ShadowDefault => NamedColor("ColorShadowDefault");
        public static Color Black => NamedColor("ColorBlack");
        public static Color WhiteWithAlpha50 => NamedColor("ColorWhiteAlpha50");
        public static Color BackgroundLight => NamedColor("ColorBackgroundLight");
        public static Color BackgroundNormal => NamedColor("ColorBackgroundNormal");

        private static Color NamedColor(string name)
        {
            var mergedStyle = Application.Current.Resources;
            // A key that exists but holds a non-Color value falls through to the exception exactly
            // like a missing key.
            if (mergedStyle.TryGetValue(name, out var namedColor) && namedColor is Color @color)
              return color;

            throw new ArgumentException(
              $"Unable to find named color {name}. Does your App.xaml include the Colors resource dictionary?");
          }
    }
}
