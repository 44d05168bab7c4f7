using Xamarin.Forms;

namespace SpreaderToolbox.Models.UI
{
    /// <summary>
    /// A picker that carries the name of the drop-down image the platform renderer draws beside it.
    /// </summary>
    public class CustomPicker : Picker
    {
        public static readonly BindableProperty ImageProperty =
            BindableProperty.Create(nameof(Image), typeof(string), typeof(CustomPicker), string.Empty);

        public string Image
        {
            get => (string)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }
    }
}
