using Xamarin.Forms;

namespace Selviria.IoM.UIFramework
{
    /// <summary>
    /// A content view with a background whose four corners may be rounded separately.
    /// </summary>
    public class Card : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(Card), new CornerRadius(20));

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
    }

    /// <summary>
    /// The white, round-cornered surface of dialogs and bottom sheets.
    /// </summary>
    public class RoundedCornersFrame : Card
    {
        public RoundedCornersFrame()
        {
            BackgroundColor = Color.White;
        }
    }
}
