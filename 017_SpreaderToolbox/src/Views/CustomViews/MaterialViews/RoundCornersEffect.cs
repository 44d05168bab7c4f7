using Xamarin.Forms;

namespace SpreaderToolbox.Models.UI.Effects
{
    /// <summary>
    /// Rounds the corners of a view by CornerRadius; the platform renderers read the attached value.
    /// </summary>
    public static class RoundCornersEffect
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.CreateAttached("CornerRadius", typeof(int), typeof(RoundCornersEffect), 0);

        public static int GetCornerRadius(BindableObject view) => (int)view.GetValue(CornerRadiusProperty);

        public static void SetCornerRadius(BindableObject view, int value) => view.SetValue(CornerRadiusProperty, value);
    }
}
