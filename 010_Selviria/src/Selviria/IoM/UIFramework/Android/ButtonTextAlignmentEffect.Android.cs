/*
 * Android handler for the shared text-alignment effect. When attached to a native Button, it saves
 * the current gravity and reads the alignment from the first matching shared effect on the
 * element. It then maps that alignment to gravity. Detaching restores the saved gravity.
 */
using System.Linq;
using Android.Views;
using Android.Widget;
using Selviria.IoM.UIFramework;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Selviria.IoM.UIFramework.Android
{
    sealed class ButtonTextAlignmentEffect : PlatformEffect
    {
        /// <summary>
        /// Stays Center if the control was never a Button.
        /// </summary>
        GravityFlags defaultGravity = GravityFlags.Center;

        protected override void OnAttached()
        {
            if (!(Control is global::Android.Widget.Button button))
            {
                return;
            }

            defaultGravity = button.Gravity;

            // First() throws if the element carries no such effect.
            var effect = (Selviria.IoM.UIFramework.ButtonTextAlignmentEffect)Element.Effects.OfType<Selviria.IoM.UIFramework.ButtonTextAlignmentEffect>().First();
            // Start and End add CenterVertical to keep the text vertically centered, and any other
            // value falls back to Center.
            button.Gravity = effect.TextAlignment switch
            {
                Xamarin.Forms.TextAlignment.Center => GravityFlags.Center,
                Xamarin.Forms.TextAlignment.Start => GravityFlags.Start | GravityFlags.CenterVertical,
                Xamarin.Forms.TextAlignment.End => GravityFlags.End | GravityFlags.CenterVertical,
                _ => GravityFlags.Center,
            };
        }

        protected override void OnDetached()
        {
            if (Control is global::Android.Widget.Button button)
            {
                button.Gravity = defaultGravity;
            }
        }
    }
}
