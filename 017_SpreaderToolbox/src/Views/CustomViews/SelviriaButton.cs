using System.Windows.Input;
using Xamarin.Forms;

namespace SpreaderToolbox.Models.UI.CustomControls
{
    /// <summary>
    /// The app's button: a frame with an optional icon (ImagPath, an embedded resource) and a text.
    /// The first button of a page (IsFirst) is filled, the others are outlined in BorderColor.
    /// A tap runs TapCommand unless the button is disabled or busy.
    /// </summary>
    public class SelviriaButton : Frame
    {
        private static readonly Color Primary = Color.FromHex("#FE6A00");

        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SelviriaButton));
        public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(SelviriaButton));
        public static readonly BindableProperty IsFirstProperty = BindableProperty.Create(nameof(IsFirst), typeof(bool), typeof(SelviriaButton), false, propertyChanged: (b, o, n) => ((SelviriaButton)b).UpdateStyle());
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(SelviriaButton), false);
        /// <summary>
        /// Hides Frame.BorderColor. UpdateStyle copies the value to the base property so the
        /// frame's border is drawn.
        /// </summary>
        public static new readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(SelviriaButton), Primary, propertyChanged: (b, o, n) => ((SelviriaButton)b).UpdateStyle());
        /// <summary>
        /// The resource name is looked up in this assembly. An empty name clears the icon.
        /// </summary>
        public static readonly BindableProperty ImagPathProperty = BindableProperty.Create(nameof(ImagPath), typeof(string), typeof(SelviriaButton), propertyChanged: (b, o, n) => ((SelviriaButton)b).icon.Source = string.IsNullOrEmpty((string)n) ? null : ImageSource.FromResource((string)n, typeof(SelviriaButton).Assembly));
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(SelviriaButton), 16.0);
        public static readonly BindableProperty HasSmallIosShadowProperty = BindableProperty.Create(nameof(HasSmallIosShadow), typeof(bool), typeof(SelviriaButton), false);
        public static readonly BindableProperty ShrinksToFitProperty = BindableProperty.Create(nameof(ShrinksToFit), typeof(bool), typeof(SelviriaButton), false);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ICommand TapCommand { get => (ICommand)GetValue(TapCommandProperty); set => SetValue(TapCommandProperty, value); }
        public bool IsFirst { get => (bool)GetValue(IsFirstProperty); set => SetValue(IsFirstProperty, value); }
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public new Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public string ImagPath { get => (string)GetValue(ImagPathProperty); set => SetValue(ImagPathProperty, value); }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public bool HasSmallIosShadow { get => (bool)GetValue(HasSmallIosShadowProperty); set => SetValue(HasSmallIosShadowProperty, value); }
        public bool ShrinksToFit { get => (bool)GetValue(ShrinksToFitProperty); set => SetValue(ShrinksToFitProperty, value); }

        private readonly Image icon = new Image { HeightRequest = 24 };
        private readonly Label label = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, FontAttributes = FontAttributes.Bold };

        public SelviriaButton()
        {
            Padding = new Thickness(10);
            CornerRadius = 6;
            HasShadow = false;
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            label.SetBinding(Label.FontSizeProperty, new Binding(nameof(FontSize), source: this));
            var busy = new ActivityIndicator { HeightRequest = 20 };
            busy.SetBinding(ActivityIndicator.IsRunningProperty, new Binding(nameof(IsBusy), source: this));
            busy.SetBinding(IsVisibleProperty, new Binding(nameof(IsBusy), source: this));
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center, Children = { icon, label, busy } };
            // Taps are ignored while disabled or busy, or when CanExecute is false. Without a
            // command nothing runs.
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => { if (IsEnabled && !IsBusy && TapCommand?.CanExecute(null) != false) TapCommand?.Execute(null); }) });
            // Property-changed callbacks do not fire for default values, so the default style is
            // applied here once.
            UpdateStyle();
        }

        private void UpdateStyle()
        {
            base.BorderColor = BorderColor;
            // The first button is filled with BorderColor and white text. The others are white
            // with BorderColor text.
            BackgroundColor = IsFirst ? BorderColor : Color.White;
            label.TextColor = IsFirst ? Color.White : BorderColor;
        }
    }
}
