/*
 * Holds text-alignment and inset options for a platform effect that is looked up by its name.
 */
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework
{
    internal sealed class ButtonTextAlignmentEffect : RoutingEffect
    {
        public TextAlignment TextAlignment { get; set; }

        public bool RemoveInsets { get; set; }

        /// <summary>
        /// The ID string must match the platform's registered effect name; alignment starts out
        /// centered.
        /// </summary>
        public ButtonTextAlignmentEffect() : base($"Selviria.IoM.UIFramework.{nameof(ButtonTextAlignmentEffect)}")
        {
            TextAlignment = TextAlignment.Center;
        }
    }
}
