using Xamarin.Forms;

namespace SpreaderToolbox.Views.CustomViews
{
    /// <summary>
    /// The header row of a page: left image, page title and right image, bound to the page's
    /// LeftImageSource/LeftImageCommand, PageTitle and RightImageSource/RightImageCommand.
    /// </summary>
    public class HeaderView : ContentView
    {
        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(HeaderView), 17.0);

        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public HeaderView()
        {
            var title = new Label { FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, TextColor = Color.Black };
            // The paths without a source resolve against the inherited BindingContext, the page's
            // view model. A property it lacks leaves that element empty.
            title.SetBinding(Label.TextProperty, "PageTitle");
            // FontSize comes from this view itself, not from the BindingContext.
            title.SetBinding(Label.FontSizeProperty, new Binding(nameof(FontSize), source: this));

            // Both side columns are fixed at 50, so the title stays centred even when one image is
            // absent.
            var grid = new Grid { HeightRequest = 50, ColumnDefinitions = { new ColumnDefinition { Width = 50 }, new ColumnDefinition(), new ColumnDefinition { Width = 50 } } };
            grid.Children.Add(CreateImage("LeftImageSource", "LeftImageCommand"), 0, 0);
            grid.Children.Add(title, 1, 0);
            grid.Children.Add(CreateImage("RightImageSource", "RightImageCommand"), 2, 0);
            Content = grid;
        }

        private static Image CreateImage(string source, string command)
        {
            var image = new Image { WidthRequest = 30, HeightRequest = 30 };
            image.SetBinding(Image.SourceProperty, source);
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, command);
            image.GestureRecognizers.Add(tap);
            return image;
        }
    }
}
