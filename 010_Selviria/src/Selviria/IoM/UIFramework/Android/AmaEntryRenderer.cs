/*
 * Adjusts how a Forms Entry looks on Android. When a native control first exists, it replaces the
 * native background with a transparent GradientDrawable to hide the underline, and it applies the
 * element's text color. Later text color changes reapply that color. The renderer supplies its own
 * clear-button drawable and keeps a reference to it, so each property change can clear any color
 * filter on that icon.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Selviria.IoM.UIFramework.Android
{
    public class AmaEntryRenderer : EntryRenderer
    {
        private Drawable clearIconDrawable;

        public AmaEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // Control is null when there is no native view yet, so styling waits until one exists.
            if (Control != null)
            {
                RemoveUnderline();
                SetCorrectTextColor();
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == Entry.TextColorProperty.PropertyName)
                SetCorrectTextColor();

            // clearIconDrawable stays null until GetCloseButtonDrawable has run, which the
            // null-conditional call allows for.
            clearIconDrawable?.ClearColorFilter();
        }

        private void SetCorrectTextColor()
        {
            Control.SetTextColor(Element.TextColor.ToAndroid());
        }

        private void RemoveUnderline()
        {
            GradientDrawable gd = new GradientDrawable();
            gd.SetColor(global::Android.Graphics.Color.Transparent);
            Control.SetBackground(gd);
            Control.SetPadding(PaddingLeft, PaddingTop, PaddingRight, PaddingTop);
        }

        protected override Drawable GetCloseButtonDrawable()
        {
            clearIconDrawable = AndroidX.Core.Content.ContextCompat.GetDrawable(Context, Resource.Drawable.searchfield_clear);
            return clearIconDrawable;
        }
    }
}
