/*
 * Builds a modal panel in code for a chosen material. The panel is a translucent grey backdrop
 * filling its parent, with a rounded card on top. The card stacks a header, then either a nutrient
 * detail section or up to five mix rows, then a next button and, in mix mode, delete and edit
 * buttons. Every value, visibility flag and command is bound by path to the inherited
 * BindingContext, so the panel's state lives in the binding source. The constructor runs
 * InitializeComponent, which adds children in top-to-bottom order through static factory helpers.
 * The converter keys "notConverter" and "NullableDoubleConverter" must be present in
 * Application.Current.Resources before construction.
 */
using SpreaderToolbox.Models.UI.CustomControls;
using SpreaderToolbox.Models.UI.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.CustomViews.MaterialViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MaterialOptionView : StackLayout
    {
        /// <summary>
        /// The normal and easymix sections are mutually exclusive. easymix binds IsVisible straight
        /// to onlyEasymix, while normal binds it through notConverter, so exactly one shows for a
        /// boolean value.
        /// </summary>
        private StackLayout normal;
        private StackLayout easymix;
        /// <summary>
        /// Rows one to five show mix components at indices 0 to 4. Each paired Image is sized and
        /// aligned in CreateEasymixRow, but it is given no source here.
        /// </summary>
        private StackLayout one;
        private Image ImageOne;
        private StackLayout two;
        private Image ImageTwo;
        private StackLayout three;
        private Image ImageThree;
        private StackLayout four;
        private Image ImageFour;
        private StackLayout five;
        private Image ImageFive;

        public MaterialOptionView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Resolves both converters first, because the normal section and the next button's
        /// bindings need them. The backdrop's recognizer runs CloseModalCommand. The card gets its
        /// own command-less recognizer, so a tap on the card is handled there and not by the
        /// backdrop. The backdrop alpha of 201/255 gives about 79% opacity. The next button's
        /// IsEnabled and IsFirst both invert InvalidData, so it is active only while the data is
        /// valid.
        /// </summary>
        private void InitializeComponent()
        {
            var notConverter = (IValueConverter)Application.Current.Resources["notConverter"];
            var nullableDoubleConverter = (IValueConverter)Application.Current.Resources["NullableDoubleConverter"];

            BackgroundColor = Color.FromRgba(200, 200, 200, 201);
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
            this.SetBinding(IsVisibleProperty, "MaterialChooserIsVisible");
            var backdropTap = new TapGestureRecognizer();
            backdropTap.SetBinding(TapGestureRecognizer.CommandProperty, "CloseModalCommand");
            GestureRecognizers.Add(backdropTap);

            var frame = new Frame
            {
                Margin = new Thickness(40, 0, 40, 0),
                Padding = new Thickness(10),
                BackgroundColor = Color.FromRgb(235, 235, 235),
                CornerRadius = 20,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            frame.GestureRecognizers.Add(new TapGestureRecognizer());

            var content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            content.Children.Add(CreateHeader());

            normal = CreateNormalSection(nullableDoubleConverter);
            normal.SetBinding(IsVisibleProperty, new Binding("onlyEasymix", converter: notConverter));
            content.Children.Add(normal);

            ImageOne = new Image();
            one = CreateEasymixRow(0, ImageOne);
            ImageTwo = new Image();
            two = CreateEasymixRow(1, ImageTwo);
            ImageThree = new Image();
            three = CreateEasymixRow(2, ImageThree);
            ImageFour = new Image();
            four = CreateEasymixRow(3, ImageFour);
            ImageFive = new Image();
            five = CreateEasymixRow(4, ImageFive);
            easymix = new StackLayout
            {
                Children = { one, two, three, four, five }
            };
            easymix.SetBinding(IsVisibleProperty, "onlyEasymix");
            content.Children.Add(easymix);

            var nextButton = new SelviriaButton
            {
                Margin = new Thickness(5, 0, 5, 5),
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            nextButton.SetBinding(SelviriaButton.IsEnabledProperty, new Binding("InvalidData", converter: notConverter));
            nextButton.SetBinding(SelviriaButton.IsFirstProperty, new Binding("InvalidData", converter: notConverter));
            nextButton.SetBinding(SelviriaButton.TapCommandProperty, "GoToDiaryCommand");
            nextButton.SetBinding(SelviriaButton.TextProperty, "nextText");
            content.Children.Add(nextButton);

            var deleteButton = CreateMixButton(Color.Red, LayoutOptions.StartAndExpand,
                "SpreaderToolbox.Resources.ButtonIcons.icon_button_loeschen.png", "deleteCommand");
            var editButton = CreateMixButton(Color.FromRgb(254, 106, 0), LayoutOptions.EndAndExpand,
                "SpreaderToolbox.Resources.ButtonIcons.icon_edit.png", "editCommand");
            var mixButtons = new StackLayout
            {
                Margin = new Thickness(5, 0, 5, 0),
                Orientation = StackOrientation.Horizontal,
                Children = { deleteButton, editButton }
            };
            mixButtons.SetBinding(IsVisibleProperty, "onlyEasymix");
            content.Children.Add(mixButtons);

            frame.Content = content;
            Children.Add(frame);
        }

        /// <summary>
        /// Lays out a three-column header: two fixed 34-unit side columns around a star-sized
        /// centre. The favourite star sits on the left, the material picture in the centre and the
        /// close cross on the right.
        /// </summary>
        private static Grid CreateHeader()
        {
            var header = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(34) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(34) }
                }
            };

            var starImage = new Image { HeightRequest = 30, WidthRequest = 30 };
            starImage.SetBinding(Image.SourceProperty, "StarSource");
            var starTap = new TapGestureRecognizer();
            // Tapping the star runs StarTapCommand. The star's picture comes from StarSource, so
            // the binding source decides which icon shows.
            starTap.SetBinding(TapGestureRecognizer.CommandProperty, "StarTapCommand");
            starImage.GestureRecognizers.Add(starTap);
            var starLayout = new StackLayout
            {
                Margin = new Thickness(5, 0, 0, 0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Children = { starImage }
            };
            Grid.SetRow(starLayout, 0);
            Grid.SetColumn(starLayout, 0);
            header.Children.Add(starLayout);

            // Uses a 5x5 grid so the country flag can overlay one corner of the material picture.
            // The four star rows share what is left of 173 after the fixed 20-unit bottom row: 153
            // / 4 ≈ 38.25 each.
            var imageGrid = new Grid
            {
                HeightRequest = 173,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(20) }
                }
            };
            Grid.SetRow(imageGrid, 0);
            Grid.SetColumn(imageGrid, 1);

            // The material picture spans all rows and columns, filling the grid behind the flag.
            var materialImage = new Image { HeightRequest = 135 };
            Grid.SetRow(materialImage, 0);
            Grid.SetRowSpan(materialImage, 5);
            Grid.SetColumn(materialImage, 0);
            Grid.SetColumnSpan(materialImage, 5);
            // Sets the RoundCornersEffect corner-radius attached value directly: 20 here and 5 on
            // the flag.
            materialImage.SetValue(RoundCornersEffect.CornerRadiusProperty, 20);
            materialImage.SetBinding(Image.SourceProperty, "SelectedMaterialImage");
            imageGrid.Children.Add(materialImage);

            var countryImage = new Image { HeightRequest = 20 };
            // Row 4, column 4 is the bottom-right cell, which is 20 units high. This places the
            // flag over the lower right of the picture.
            Grid.SetRow(countryImage, 4);
            Grid.SetColumn(countryImage, 4);
            countryImage.SetValue(RoundCornersEffect.CornerRadiusProperty, 5);
            countryImage.SetBinding(Image.SourceProperty, "SelectedCountrySource");
            imageGrid.Children.Add(countryImage);

            header.Children.Add(imageGrid);

            var crossImage = new Image { HeightRequest = 20, WidthRequest = 20 };
            crossImage.SetBinding(Image.SourceProperty, "CrossImageResource");
            var crossTap = new TapGestureRecognizer();
            // Binds the same CloseModalCommand as the backdrop tap, so the cross and the backdrop
            // close the panel the same way.
            crossTap.SetBinding(TapGestureRecognizer.CommandProperty, "CloseModalCommand");
            crossImage.GestureRecognizers.Add(crossTap);
            var crossLayout = new StackLayout
            {
                Margin = new Thickness(0, 5, 5, 0),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Children = { crossImage }
            };
            Grid.SetRow(crossLayout, 0);
            Grid.SetColumn(crossLayout, 2);
            header.Children.Add(crossLayout);

            return header;
        }

        /// <summary>
        /// Builds the non-mix details from top to bottom: the material name, a separator, a row
        /// with diameter and bulk density, another separator, then a 2x3 grid of nutrient values.
        /// </summary>
        private static StackLayout CreateNormalSection(IValueConverter nullableDoubleConverter)
        {
            var section = new StackLayout();

            var nameLabel = new Label
            {
                Margin = new Thickness(10, 15, 10, 5),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                WidthRequest = 173
            };
            nameLabel.SetBinding(Label.TextProperty, "SelectedMaterialFavoriteModel.MaterialName");
            section.Children.Add(nameLabel);

            section.Children.Add(CreateSeparator());

            var sizeImage = new Image { HeightRequest = 26, WidthRequest = 26 };
            sizeImage.SetBinding(Image.SourceProperty, "sizeIconBigSource");
            var diameterLabel = new Label
            {
                TextColor = Color.FromRgb(143, 143, 143),
                VerticalTextAlignment = TextAlignment.Center
            };
            diameterLabel.SetBinding(Label.TextProperty, "Diameter");
            // StartAndExpand on the size group pushes the End-aligned density group to the far
            // right of the shared row.
            var sizeLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = { sizeImage, diameterLabel }
            };

            var densityImage = new Image { HeightRequest = 26, WidthRequest = 26 };
            densityImage.SetBinding(Image.SourceProperty, "densityImageBigSource");
            var densityLabel = new Label
            {
                TextColor = Color.FromRgb(143, 143, 143),
                VerticalTextAlignment = TextAlignment.Center
            };
            densityLabel.SetBinding(Label.TextProperty, "BulkDensity");
            var densityLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Horizontal,
                Children = { densityImage, densityLabel }
            };

            section.Children.Add(new StackLayout
            {
                Margin = new Thickness(20, 5, 20, 5),
                Orientation = StackOrientation.Horizontal,
                Children = { sizeLayout, densityLayout }
            });

            section.Children.Add(CreateSeparator());

            // The grid has three equal columns and two equal rows, with 10 units of bottom margin
            // before the buttons.
            var nutrientGrid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 10),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            // Fills the grid with N, P and K in row 0 and MgO, S and CaO in row 1. The outer
            // columns get a 20-unit outer margin, matching the 20-unit side margins of the
            // size/density row above.
            nutrientGrid.Children.Add(CreateNutrientCell(0, 0, new Thickness(20, 0, 5, 0), LayoutOptions.FillAndExpand,
                "N", "n", nullableDoubleConverter, LayoutOptions.Fill));
            nutrientGrid.Children.Add(CreateNutrientCell(0, 1, new Thickness(5, 0, 5, 0), LayoutOptions.CenterAndExpand,
                "P", "p", nullableDoubleConverter, LayoutOptions.EndAndExpand));
            nutrientGrid.Children.Add(CreateNutrientCell(0, 2, new Thickness(5, 0, 20, 0), LayoutOptions.Fill,
                "K", "k", nullableDoubleConverter, LayoutOptions.Fill));
            nutrientGrid.Children.Add(CreateNutrientCell(1, 0, new Thickness(20, 0, 5, 0), LayoutOptions.Fill,
                "MgO", "mgo", nullableDoubleConverter, LayoutOptions.Fill));
            nutrientGrid.Children.Add(CreateNutrientCell(1, 1, new Thickness(5, 0, 5, 0), LayoutOptions.CenterAndExpand,
                "S", "s", nullableDoubleConverter, LayoutOptions.Fill));
            nutrientGrid.Children.Add(CreateNutrientCell(1, 2, new Thickness(5, 0, 20, 0), LayoutOptions.Fill,
                "CaO", "cao", nullableDoubleConverter, LayoutOptions.Fill));
            section.Children.Add(nutrientGrid);

            return section;
        }

        /// <summary>
        /// Builds a one-unit grey line inset 10 units at each side. It is used twice to divide the
        /// normal section.
        /// </summary>
        private static BoxView CreateSeparator()
        {
            return new BoxView
            {
                Margin = new Thickness(10, 0, 10, 0),
                BackgroundColor = Color.Gray,
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
        }

        /// <summary>
        /// Builds one grid cell with the nutrient name on the left, an expanding empty spacer and
        /// the value label. The property suffix is appended to the binding path, so "mgo" reads
        /// SelectedMaterialFavorite.appFilterElement.mgo. The cell's own row and column are set
        /// before it is returned.
        /// </summary>
        private static StackLayout CreateNutrientCell(int row, int column, Thickness margin, LayoutOptions horizontalOptions,
            string name, string property, IValueConverter converter, LayoutOptions valueOptions)
        {
            var valueLabel = new Label
            {
                HorizontalOptions = valueOptions,
                TextColor = Color.FromRgb(143, 143, 143)
            };
            // The "{0:0.#}" format keeps at most one decimal and drops a trailing zero. For
            // example, 12.34 shows "12.3" and 5.0 shows "5".
            valueLabel.SetBinding(Label.TextProperty,
                new Binding("SelectedMaterialFavorite.appFilterElement." + property, converter: converter, stringFormat: "{0:0.#}"));

            var cell = new StackLayout
            {
                Margin = margin,
                HorizontalOptions = horizontalOptions,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Label { Text = name, TextColor = Color.Black },
                    new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand },
                    valueLabel
                }
            };
            Grid.SetRow(cell, row);
            Grid.SetColumn(cell, column);
            return cell;
        }

        /// <summary>
        /// Builds one mix row. The index selects the same position in easyNames, easyPercentages
        /// and easyActive, so all three collections must line up item by item.
        /// </summary>
        private static StackLayout CreateEasymixRow(int index, Image image)
        {
            image.HorizontalOptions = LayoutOptions.Start;
            image.WidthRequest = 20;

            var nameLabel = new Label { HorizontalOptions = LayoutOptions.FillAndExpand };
            nameLabel.SetBinding(Label.TextProperty, $"easyNames[{index}]");

            var percentageLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                WidthRequest = 30
            };
            // The percentage label is a fixed 30 units wide and right-aligned. The shared format
            // turns 33.33 into "33.3".
            percentageLabel.SetBinding(Label.TextProperty, new Binding($"easyPercentages[{index}]", stringFormat: "{0:0.#}"));

            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { image, nameLabel, percentageLabel }
            };
            // The row is hidden when easyActive at this index is false, so a mix with fewer than
            // five parts shows fewer rows.
            row.SetBinding(IsVisibleProperty, $"easyActive[{index}]");
            return row;
        }

        /// <summary>
        /// Builds a delete or edit button. The border colour, icon path, enabled state and IsFirst
        /// are fixed values, while busy state and command come from bindings. The delete button
        /// uses a red border and sits at the start; the edit button uses an orange border and sits
        /// at the end.
        /// </summary>
        private static SelviriaButton CreateMixButton(Color borderColor, LayoutOptions horizontalOptions, string imagePath, string commandPath)
        {
            var button = new SelviriaButton
            {
                HeightRequest = 50,
                HorizontalOptions = horizontalOptions
            };
            button.SetValue(SelviriaButton.BorderColorProperty, borderColor);
            button.SetValue(SelviriaButton.ImagPathProperty, imagePath);
            // Both buttons share isSync, so they show as busy together.
            button.SetBinding(SelviriaButton.IsBusyProperty, "isSync");
            // Unlike the next button, these stay enabled whatever InvalidData holds.
            button.SetValue(SelviriaButton.IsEnabledProperty, true);
            button.SetValue(SelviriaButton.IsFirstProperty, false);
            button.SetBinding(SelviriaButton.TapCommandProperty, commandPath);
            return button;
        }
    }
}
