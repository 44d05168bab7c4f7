using System.Windows.Input;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework
{
    /// <summary>
    /// An icon that runs a command when tapped.
    /// </summary>
    public class IconButton : ContentView
    {
        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(IconButton));

        public static readonly BindableProperty TapCommandProperty =
            BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(IconButton));

        public static readonly BindableProperty TapCommandParameterProperty =
            BindableProperty.Create(nameof(TapCommandParameter), typeof(object), typeof(IconButton));

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public ICommand TapCommand
        {
            get => (ICommand)GetValue(TapCommandProperty);
            set => SetValue(TapCommandProperty, value);
        }

        public object TapCommandParameter
        {
            get => GetValue(TapCommandParameterProperty);
            set => SetValue(TapCommandParameterProperty, value);
        }

        public IconButton()
        {
            // The icon is fixed at 24 by 24, whatever the source's own size.
            var image = new Image { WidthRequest = 24, HeightRequest = 24 };
            // The bindings use this control as their source, so they follow IconButton's own
            // properties rather than the binding context the image inherits.
            image.SetBinding(Image.SourceProperty, new Binding(nameof(ImageSource), source: this));
            Content = image;

            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(TapCommand), source: this));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(nameof(TapCommandParameter), source: this));
            // The recognizer sits on the whole view, so a tap anywhere on it runs TapCommand with
            // TapCommandParameter.
            GestureRecognizers.Add(tap);
        }
    }
}
