// Stands in for Xamarin.Toolkit.Effects.LabelSizeFontToFit (package not served; plain stand-in). Shrinking a
// label's font to fit its width is done by a platform effect resolved under this effect's id; no platform
// registers one here (the text renderer has no font sizes), so the label keeps its font size.
using Xamarin.Forms;

namespace Xamarin.Toolkit.Effects
{
    public class LabelSizeFontToFit : RoutingEffect
    {
        public LabelSizeFontToFit() : base("Xamarin.Toolkit.Effects.LabelSizeFontToFit")
        {
        }
    }
}
