/*
 * Forwards touch state from the native frame to a TalroTor element. Down calls OnPressed, Up or
 * Cancel calls OnReleased, and other actions are ignored. The event always reaches the base
 * renderer, whose result is returned.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.FastRenderers;

namespace Selviria.IoM.UIFramework.Android
{
    [Preserve]
    public class TalroTorRenderer : FrameRenderer
    {
        public TalroTorRenderer(Context context) : base(context)
        {
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (Element is TalroTor button)
            {
                switch (e.Action)
                {
                    case MotionEventActions.Down:
                        button.OnPressed();
                        break;
                    case MotionEventActions.Up:
                    // Cancel also releases, so the pressed state ends when the gesture is taken
                    // away.
                    case MotionEventActions.Cancel:
                        button.OnReleased();
                        break;
                }
            }

            return base.OnTouchEvent(e);
        }
    }
}
