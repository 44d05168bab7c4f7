using Xamarin.Forms;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Views
{
    /// <summary>
    /// The caption above a section of the monitoring status.
    /// </summary>
    public class HeadlineView : ContentView
    {
        public static readonly BindableProperty CaptionProperty = BindableProperty.Create(
            nameof(Caption), typeof(string), typeof(HeadlineView), string.Empty);

        public HeadlineView()
        {
            var label = new Label { Margin = new Thickness(16, 24, 16, 8), FontAttributes = FontAttributes.Bold, TextColor = Color.Black };
            label.SetBinding(Label.TextProperty, new Binding(nameof(Caption), source: this));
            Content = label;
        }

        public string Caption
        {
            get => (string)GetValue(CaptionProperty);
            set => SetValue(CaptionProperty, value);
        }
    }
}
