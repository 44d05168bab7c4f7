using System.Windows.Input;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework
{
    /// <summary>
    /// The framework's button: a frame holding an icon, a text and a loading indicator, laid out by
    /// <see cref="ContentLayout"/>. A tap runs <see cref="Command"/> while the button is enabled
    /// and not loading.
    /// </summary>
    public class TalroTor : Frame
    {
        /// <summary>
        /// Properties that change which children show, or where they sit, rebuild the layout. The
        /// rest are bound straight to the children.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(TalroTor), null, propertyChanged: OnLayoutPropertyChanged);

        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(TalroTor), null, propertyChanged: OnLayoutPropertyChanged);

        public static readonly BindableProperty ContentLayoutProperty =
            BindableProperty.Create(nameof(ContentLayout), typeof(Button.ButtonContentLayout), typeof(TalroTor),
                new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Left, 10), propertyChanged: OnLayoutPropertyChanged);

        public static readonly BindableProperty IsLoadingProperty =
            BindableProperty.Create(nameof(IsLoading), typeof(bool), typeof(TalroTor), false, propertyChanged: OnLayoutPropertyChanged);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TalroTor));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TalroTor));

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(TalroTor), Color.Default);

        /// <summary>
        /// -1 is also Label's own default font size, so an unset value leaves the label as it is.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(TalroTor), -1d);

        public static readonly BindableProperty TextAlignmentProperty =
            BindableProperty.Create(nameof(TextAlignment), typeof(TextAlignment), typeof(TalroTor), TextAlignment.Center, propertyChanged: OnLayoutPropertyChanged);

        /// <summary>
        /// InnerSpacing is kept in Padding. A Padding set directly is replaced at the next
        /// InnerSpacing change.
        /// </summary>
        public static readonly BindableProperty InnerSpacingProperty =
            BindableProperty.Create(nameof(InnerSpacing), typeof(Thickness), typeof(TalroTor), new Thickness(12),
                propertyChanged: (bindable, oldValue, newValue) => ((TalroTor)bindable).Padding = (Thickness)newValue);

        private readonly StackLayout layout;
        private readonly Image image;
        private readonly Label label;
        private readonly ActivityIndicator loadingIndicator;

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public Button.ButtonContentLayout ContentLayout
        {
            get => (Button.ButtonContentLayout)GetValue(ContentLayoutProperty);
            set => SetValue(ContentLayoutProperty, value);
        }

        public bool IsLoading
        {
            get => (bool)GetValue(IsLoadingProperty);
            set => SetValue(IsLoadingProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public TextAlignment TextAlignment
        {
            get => (TextAlignment)GetValue(TextAlignmentProperty);
            set => SetValue(TextAlignmentProperty, value);
        }

        /// <summary>
        /// The space between the button's edge and its content.
        /// </summary>
        public Thickness InnerSpacing
        {
            get => (Thickness)GetValue(InnerSpacingProperty);
            set => SetValue(InnerSpacingProperty, value);
        }

        public TalroTor()
        {
            // propertyChanged does not fire for a default value, so the default InnerSpacing is
            // copied here.
            Padding = InnerSpacing;
            CornerRadius = 4;
            HasShadow = false;

            image = new Image { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };
            image.SetBinding(Image.SourceProperty, new Binding(nameof(ImageSource), source: this));

            label = new Label { VerticalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.Center };
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            label.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
            label.SetBinding(Label.FontSizeProperty, new Binding(nameof(FontSize), source: this));
            label.SetBinding(Label.HorizontalTextAlignmentProperty, new Binding(nameof(TextAlignment), source: this));

            loadingIndicator = new ActivityIndicator { HeightRequest = 24, WidthRequest = 24, VerticalOptions = LayoutOptions.Center };
            loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding(nameof(IsLoading), source: this));
            loadingIndicator.SetBinding(ActivityIndicator.ColorProperty, new Binding(nameof(TextColor), source: this));

            layout = new StackLayout { VerticalOptions = LayoutOptions.Center };
            Content = layout;

            var tap = new TapGestureRecognizer();
            // Tapped calls OnClicked, so the enabled, loading and CanExecute checks also guard
            // taps.
            tap.Tapped += (sender, e) => OnClicked();
            GestureRecognizers.Add(tap);

            // Property callbacks only run on changes, so the default layout is built once here,
            // after all children exist.
            UpdateLayout();
        }

        /// <summary>
        /// Called by the platform renderer when a touch starts on the button.
        /// </summary>
        public void OnPressed() => VisualStateManager.GoToState(this, "Pressed");

        /// <summary>
        /// Called by the platform renderer when a touch ends or is cancelled.
        /// </summary>
        public void OnReleased() => VisualStateManager.GoToState(this, IsEnabled ? "Normal" : "Disabled");

        /// <summary>
        /// Runs the command, unless the button is disabled or loading or the command refuses.
        /// </summary>
        public void OnClicked()
        {
            if (!IsEnabled || IsLoading)
                return;
            if (Command?.CanExecute(CommandParameter) == true)
                Command.Execute(CommandParameter);
        }

        private static void OnLayoutPropertyChanged(BindableObject bindable, object oldValue, object newValue)
            => ((TalroTor)bindable).UpdateLayout();

        private void UpdateLayout()
        {
            // A null ContentLayout falls back to the property's default: image on the left,
            // spacing 10.
            var position = ContentLayout?.Position ?? Button.ButtonContentLayout.ImagePosition.Left;
            // Left and Right put image and text side by side. Top and Bottom stack them.
            layout.Orientation = position == Button.ButtonContentLayout.ImagePosition.Left || position == Button.ButtonContentLayout.ImagePosition.Right
                ? StackOrientation.Horizontal
                : StackOrientation.Vertical;
            layout.Spacing = ContentLayout?.Spacing ?? 10;
            // TextAlignment places the whole content as well as the label's text.
            layout.HorizontalOptions = TextAlignment == TextAlignment.Start ? LayoutOptions.Start
                : TextAlignment == TextAlignment.End ? LayoutOptions.End : LayoutOptions.Center;

            // The indicator stands in for the icon while loading.
            image.IsVisible = ImageSource != null && !IsLoading;
            // Empty text hides the label, so an icon-only button lays out the icon alone.
            label.IsVisible = !string.IsNullOrEmpty(Text);
            loadingIndicator.IsVisible = IsLoading;

            // Rebuilt on every change. The indicator always sits between label and image, next to
            // where the hidden image was. Example: Right gives label, indicator, image.
            layout.Children.Clear();
            var imageFirst = position == Button.ButtonContentLayout.ImagePosition.Left || position == Button.ButtonContentLayout.ImagePosition.Top;
            layout.Children.Add(imageFirst ? image : label);
            layout.Children.Add(loadingIndicator);
            layout.Children.Add(imageFirst ? label : image);
        }
    }

    /// <summary>
    /// A round button: its corners are half its smaller side, and it holds an icon.
    /// </summary>
    public class AmaCircleButton : TalroTor
    {
        public AmaCircleButton()
        {
            // Top with spacing 0 stacks the content vertically, with nothing between the icon and
            // any text.
            ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Top, 0);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Sizes are -1 before the first layout. Otherwise the radius is half the smaller side,
            // so 48 × 40 gives 20.
            if (width > 0 && height > 0)
                CornerRadius = (float)(System.Math.Min(width, height) / 2);
        }
    }

    /// <summary>
    /// A square button: as high as it is wide, with the icon above the text.
    /// </summary>
    public class AmaSquareButton : TalroTor
    {
        public AmaSquareButton()
        {
            ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Top, 4);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Setting HeightRequest starts a new layout pass, and the inequality check ends that
            // loop once the height equals the width. Example: width 80 sets HeightRequest to 80,
            // and the next pass leaves it unchanged.
            if (width > 0 && HeightRequest != width)
                HeightRequest = width;
        }
    }
}
