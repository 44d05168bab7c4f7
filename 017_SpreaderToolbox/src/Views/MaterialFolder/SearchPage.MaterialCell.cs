/*
 * Builds, in code, the list cell that shows one material search result. Each cell is a grid: a
 * 50-unit image column beside a star-sized column, over two auto-height rows. The item's image and
 * name go in the first row, and a flag and a size/density strip go in the second. Item values come
 * from the cell's own binding context, while the size and density icons bind through outerPage to
 * the page's BindingContext. MaterialItemTemplateLoader hands the list a fresh cell per item by
 * calling CreateMaterialCell on its root page.
 */
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models.Features;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.MaterialFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Feature(FeatureType.Diagram)]
    public partial class SearchPage : BaseContentPage
    {
        public SearchPage()
        {
            InitializeComponent();
        }

        private ViewCell CreateMaterialCell()
        {
            var grid = new Grid
            {
                Margin = new Thickness(5, 5, 5, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // The fixed 50-unit column matches the image's WidthRequest of 50, and the star column
            // gives all remaining width to the text.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // Both rows are Auto, so their height follows their content: row 0 holds the name and
            // row 1 holds the flag and the properties strip.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var materialImage = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 50
            };
            // No row or column is set, so the image sits in the grid defaults of row 0, column 0.
            materialImage.SetBinding(Image.SourceProperty, "materialImageSource");
            grid.Children.Add(materialImage);

            var nameLabel = new Label
            {
                FontAttributes = FontAttributes.None,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(nameLabel, 0);
            // A span of 1 keeps the name in row 0, leaving row 1 of that column to the properties
            // strip.
            Grid.SetRowSpan(nameLabel, 1);
            Grid.SetColumn(nameLabel, 1);
            nameLabel.SetBinding(Label.TextProperty, "materialName");
            grid.Children.Add(nameLabel);

            var countryImage = new Image
            {
                HeightRequest = 14,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 17
            };
            // The column is left at its default of 0, so the flag sits below the material image.
            Grid.SetRow(countryImage, 1);
            countryImage.SetBinding(Image.SourceProperty, "countrySource");
            grid.Children.Add(countryImage);

            var propertiesLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetRow(propertiesLayout, 1);
            Grid.SetColumn(propertiesLayout, 1);

            var sizeIcon = new Image
            {
                HeightRequest = 20,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 20
            };
            // The source is the page, so this icon comes from the page's view model rather than
            // the item, and every row shows the same icon. The reference in outerPage is taken
            // when this line runs, so it must be assigned before cells are created.
            sizeIcon.SetBinding(Image.SourceProperty, new Binding("BindingContext.sizeIconSource", source: outerPage));
            propertiesLayout.Children.Add(sizeIcon);

            var sizeLabel = new Label
            {
                FontSize = 12,
                VerticalOptions = LayoutOptions.Center
            };
            // Unlike the icon, the size text binds to the list item.
            sizeLabel.SetBinding(Label.TextProperty, "MaterialSize");
            propertiesLayout.Children.Add(sizeLabel);

            var densityIcon = new Image
            {
                HeightRequest = 16,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 20
            };
            densityIcon.SetBinding(Image.SourceProperty, new Binding("BindingContext.densityImageSource", source: outerPage));
            propertiesLayout.Children.Add(densityIcon);

            var densityLabel = new Label
            {
                FontSize = 12,
                VerticalOptions = LayoutOptions.Center
            };
            densityLabel.SetBinding(Label.TextProperty, "MaterialDensity");
            propertiesLayout.Children.Add(densityLabel);

            grid.Children.Add(propertiesLayout);

            // Each call returns a new ViewCell, so no row shares controls with another.
            return new ViewCell { View = grid };
        }

        private SearchPage outerPage;
        private StackLayout NameSearch;
        private ScrollView scrollView;
        private Frame HeaderFrame;
        private StackLayout NutrientSearch;
        private StackLayout CharacteristcsSearch;
        private Frame listViewFrame;

        /// <summary>
        /// The entry's binding hands the name to the view model, which filters as the text changes.
        /// </summary>
        private void InputView_OnTextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// Builds the result cells of the list with CreateMaterialCell.
        /// </summary>
        private class MaterialItemTemplateLoader
        {
            public object[] parentValues;
            /// <summary>
            /// This must be set before LoadDataTemplate runs, because the call goes through it.
            /// </summary>
            public SearchPage root;

            public object LoadDataTemplate() => root.CreateMaterialCell();
        }
    }
}
