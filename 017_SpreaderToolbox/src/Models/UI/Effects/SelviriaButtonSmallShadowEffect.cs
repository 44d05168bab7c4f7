/*
 * Attaches to a view the platform effect registered under the identifier passed to the base
 * constructor.
 */
namespace SpreaderToolbox.Models.UI.Effects
{
    public class SelviriaButtonSmallShadowEffect: Xamarin.Forms.RoutingEffect
    {
        public SelviriaButtonSmallShadowEffect()
            : base("SpreaderToolbox.SelviriaButtonSmallShadowEffect")
        {
        }
    }
}
