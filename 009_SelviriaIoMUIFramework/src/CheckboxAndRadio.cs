/*
 * Supplies the checkbox and radio glyphs for the base control's four states: selected or
 * deselected, each enabled or disabled. Both classes draw 24-size icons from the
 * "UIFrameworkIcons" font, using the primary colour when selected and the secondary font colour
 * when not.
 */
using Selviria.IoM.UIFramework.Extensions;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework
{
    public class Checkbox : AmaCheckboxAndRadio
    {
        /// <summary>
        /// Because the property is expression-bodied, ToIconFont runs again on every read.
        /// </summary>
        public override ImageSource SelectedImageSource => Icons.SELECT_CHECKED.ToIconFont(iconFont: "UIFrameworkIcons", color: Colors.Primary, size: 24);
        public override ImageSource DeselectedImageSource => Icons.SELECT_UNCHECKED.ToIconFont(iconFont: "UIFrameworkIcons", color: Colors.FontSecondary, size: 24);
        /// <summary>
        /// Disabled variants keep the enabled glyph and colour but set luminosity to 0.8, so only
        /// the shade marks the disabled state.
        /// </summary>
        public override ImageSource SelectedDisabledImageSource => Icons.SELECT_CHECKED.ToIconFont(iconFont: "UIFrameworkIcons", color: Colors.Primary.WithLuminosity(0.8), size: 24);
        public override ImageSource DeselectedDisabledImageSource => Icons.SELECT_UNCHECKED.ToIconFont(iconFont: "UIFrameworkIcons", color: Colors.FontSecondary.WithLuminosity(0.8), size: 24);
    }

    public class Radio : AmaCheckboxAndRadio
    {
        /// <summary>
        /// Same state-to-colour mapping as Checkbox; only the radio glyphs differ.
        /// </summary>
        public override ImageSource SelectedImageSource => Icons.RADIO_SELECTED.ToIconFont(iconFont: "UIFrameworkIcons", color: Colors.Primary, size: 24);
        public override ImageSource DeselectedImageSource => Icons.RADIO_DESELECTED.ToIconFont(iconFont: "UIFrameworkIcons", color: Colors.FontSecondary, size: 24);
        public override ImageSource SelectedDisabledImageSource => Icons.RADIO_SELECTED.ToIconFont(iconFont: "UIFrameworkIcons", color: Colors.Primary.WithLuminosity(0.8), size: 24);
        public override ImageSource DeselectedDisabledImageSource => Icons.RADIO_DESELECTED.ToIconFont(iconFont: "UIFrameworkIcons", color: Colors.FontSecondary.WithLuminosity(0.8), size: 24);
    }
}
