/*
 * Builds the material search page in code: a name box, collapsible nutrient and characteristics
 * filters, and a results list, all bound to view-model properties; a true isSync shows a spinner
 * instead.
 */
#pragma warning disable

namespace SpreaderToolbox.Views.MaterialFolder {
    using System.Collections.Generic;
    using Prism.Behaviors;
    using SpreaderToolbox.Models.UI.CustomControls;
    using SpreaderToolbox.Resx;
    using SpreaderToolbox.Views.CustomViews;
    using SpreaderToolbox.Views.CustomViews.MaterialViews;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    
    
    public partial class SearchPage : BaseContentPage {
        
        /// <summary>
        /// Converters are looked up on the page first, then on the application, and a missing key
        /// throws KeyNotFoundException.
        /// </summary>
        private void InitializeComponent() {
            var notConverter = (IValueConverter)FindResource("notConverter");
            var nullableDoubleConverter = (IValueConverter)FindResource("NullableDoubleConverter");
            var sectionBackground = new Color(0.9215686321258545, 0.9215686321258545, 0.9215686321258545, 1);

            this.SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            this.BackgroundColor = sectionBackground;

            // Header row
            var headerTextView = new HeaderTextView {
                BackgroundColor = new Color(0.9215686321258545, 0.9215686321258545, 0.9215686321258545, 0.8352941274642944)
            };
            Grid.SetRow(headerTextView, 0);

            // Name search row
            var nameCaption = new Label {
                Margin = new Thickness(2, 0, 0, 0),
                FontAttributes = FontAttributes.Bold,
                FontSize = 15
            };
            nameCaption.SetBinding(Label.TextProperty, new Binding("name"));

            var customEntry = new CustomEntry {
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsTextPredictionEnabled = false,
                Keyboard = Keyboard.Chat,
                Placeholder = "NPK 15"
            };
            customEntry.SetBinding(Entry.TextProperty, new Binding("filterElement.searchName"));
            customEntry.TextChanged += this.InputView_OnTextChanged;

            var nameSearch = new StackLayout {
                Margin = new Thickness(32, 0),
                Children = {
                    nameCaption,
                    new Frame {
                        Margin = new Thickness(2, 2, 2, 2),
                        Padding = new Thickness(0),
                        CornerRadius = 6,
                        Content = new StackLayout { Children = { customEntry } }
                    }
                }
            };
            Grid.SetRow(nameSearch, 1);
            nameSearch.SetBinding(VisualElement.IsVisibleProperty, new Binding("isSync", converter: notConverter));

            // Nutrient section
            var headerFrame = CreateExpanderHeader(AppResources.SearchNutrient, "nutrientExpanderRot", 0);

            var nutrientSearch = new StackLayout {
                Margin = new Thickness(5, 0, 5, 5),
                Children = {
                    CreateTwoColumnGrid(
                        CreateValueInput(new Thickness(0, 2, 2, 2), "textN", "filterElement.n", "{0:0.#}", true),
                        CreateValueInput(new Thickness(2, 2, 2, 2), "textP", "filterElement.p", "{0:0.#}", true)),
                    CreateTwoColumnGrid(
                        CreateValueInput(new Thickness(0, 2, 2, 2), "textMGO", "filterElement.mgo", "{0:0.#}", true),
                        CreateValueInput(new Thickness(2, 2, 2, 2), "textS", "filterElement.s", "{0:0.#}", true)),
                    CreateTwoColumnGrid(
                        CreateValueInput(new Thickness(2, 2, 0, 2), "textK", "filterElement.k", "{0:0.#}", false),
                        CreateValueInput(new Thickness(2, 2, 0, 2), "textCaO", "filterElement.cao", "{0:0.#}", true))
                }
            };
            nutrientSearch.SetBinding(VisualElement.IsVisibleProperty, new Binding("isNutrient"));

            // Characteristics section
            var characteristicsHeader = CreateExpanderHeader(AppResources.SearchFertCharacteristics, "charExpanderRot", 1);

            var characteristcsSearch = new StackLayout {
                Margin = new Thickness(5, 0, 5, 5),
                Children = {
                    new StackLayout {
                        Orientation = StackOrientation.Horizontal,
                        Children = {
                            CreateValueInput(new Thickness(0, 2, 2, 2), "DiameterText", "SearchDiameter", "{0:0.#}", true),
                            CreateValueInput(new Thickness(2, 2, 2, 2), "BulkDensityText", "SearchBulkDensity", "{0:0.##}", true)
                        }
                    }
                }
            };
            characteristcsSearch.SetBinding(VisualElement.IsVisibleProperty, new Binding("isCharacteristics"));

            var filterSections = new StackLayout {
                Children = {
                    CreateSectionFrame(headerFrame, nutrientSearch),
                    new StackLayout { Children = { CreateSectionFrame(characteristicsHeader, characteristcsSearch) } }
                }
            };

            // Results
            var resultsLabel = new Label {
                Margin = new Thickness(2, 10, 0, 0),
                FontAttributes = FontAttributes.Bold,
                FontSize = 15
            };
            resultsLabel.SetBinding(Label.TextProperty, new Binding("results"));

            var listView = new ListView(ListViewCachingStrategy.RecycleElement) {
                HasUnevenRows = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                SeparatorVisibility = SeparatorVisibility.Default,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            listView.SetBinding(ListView.ItemsSourceProperty, new Binding("Materials"));

            var itemAppearingBehavior = new EventToCommandBehavior {
                EventArgsParameterPath = "Item",
                EventName = "ItemAppearing"
            };
            itemAppearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("reloadItems"));
            listView.Behaviors.Add(itemAppearingBehavior);

            var itemTappedBehavior = new EventToCommandBehavior {
                EventArgsParameterPath = "Item",
                EventName = "ItemTapped"
            };
            itemTappedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("itemTappedCommand"));
            listView.Behaviors.Add(itemTappedBehavior);

            var listViewFrame = new Frame {
                Margin = new Thickness(2, 2, 2, 20),
                CornerRadius = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = listView
            };
            var listViewHost = new StackLayout { Children = { listViewFrame } };

            var searchContent = new StackLayout {
                Children = { filterSections, resultsLabel, listViewHost }
            };
            searchContent.SetBinding(VisualElement.IsVisibleProperty, new Binding("isSync", converter: notConverter));

            var activityIndicator = new ActivityIndicator {
                HeightRequest = 230,
                HorizontalOptions = LayoutOptions.Center,
                Color = new Color(0.9960784316062927, 0.4156862795352936, 0, 1)
            };
            activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("isSync"));
            activityIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("isSync"));

            var scrollContent = new StackLayout {
                Margin = new Thickness(32, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { activityIndicator, searchContent }
            };

            var scrollView = new ScrollView {
                Margin = new Thickness(0, 0, 0, 15),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = scrollContent
            };
            Grid.SetRow(scrollView, 2);

            var pageGrid = new Grid {
                Padding = new Thickness(0, 5, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = {
                    new RowDefinition { Height = new GridLength(50) },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                Children = { headerTextView, nameSearch, scrollView }
            };

            var materialOptionView = new MaterialOptionView();
            materialOptionView.SetBinding(BindableObject.BindingContextProperty, new Binding("MaterialOptionViewViewModel"));

            var outerGrid = new Grid {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { pageGrid, materialOptionView }
            };

            var materialTemplateLoader = new MaterialItemTemplateLoader();
            var materialTemplate = new DataTemplate(materialTemplateLoader.LoadDataTemplate);
            materialTemplateLoader.parentValues = new object[] {
                materialTemplate,
                listView,
                listViewFrame,
                listViewHost,
                searchContent,
                scrollContent,
                scrollView,
                pageGrid,
                outerGrid,
                this
            };
            materialTemplateLoader.root = this;
            listView.ItemTemplate = materialTemplate;

            // Named elements
            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            RegisterName("outerPage", this);
            RegisterName("NameSearch", nameSearch);
            RegisterName("scrollView", scrollView);
            RegisterName("HeaderFrame", headerFrame);
            RegisterName("NutrientSearch", nutrientSearch);
            RegisterName("CharacteristcsSearch", characteristcsSearch);
            RegisterName("listViewFrame", listViewFrame);

            this.outerPage = this;
            this.NameSearch = nameSearch;
            this.scrollView = scrollView;
            this.HeaderFrame = headerFrame;
            this.NutrientSearch = nutrientSearch;
            this.CharacteristcsSearch = characteristcsSearch;
            this.listViewFrame = listViewFrame;

            this.Content = outerGrid;

            void RegisterName(string name, Element element) {
                nameScope.RegisterName(name, element);
                if (element.StyleId == null)
                    element.StyleId = name;
            }

            object FindResource(string key) {
                if (this.Resources.TryGetValue(key, out var value))
                    return value;
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                    return value;
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }

            Frame CreateExpanderHeader(string title, string rotationPath, int commandParameter) {
                var titleLabel = new Label {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 15,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Text = title,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };

                var expanderImage = new Image {
                    HeightRequest = 15,
                    WidthRequest = 17
                };
                expanderImage.SetBinding(VisualElement.RotationProperty, new Binding(rotationPath));
                expanderImage.SetBinding(Image.SourceProperty, new Binding("expanderImage"));

                var tapGestureRecognizer = new TapGestureRecognizer { CommandParameter = commandParameter };
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("expanderTappedCommand"));

                var header = new Frame {
                    Margin = new Thickness(5),
                    Padding = new Thickness(0),
                    BackgroundColor = Color.WhiteSmoke,
                    CornerRadius = 5,
                    HasShadow = false,
                    HeightRequest = 50,
                    WidthRequest = 311,
                    Content = new StackLayout {
                        Margin = new Thickness(5, 5, 5, 5),
                        Orientation = StackOrientation.Horizontal,
                        Children = { titleLabel, expanderImage }
                    }
                };
                header.GestureRecognizers.Add(tapGestureRecognizer);
                return header;
            }

            Frame CreateSectionFrame(View header, View body) {
                return new Frame {
                    Margin = new Thickness(2, 5, 2, 5),
                    Padding = new Thickness(0),
                    BackgroundColor = Color.White,
                    CornerRadius = 5,
                    HasShadow = true,
                    MinimumHeightRequest = 50,
                    WidthRequest = 311,
                    Content = new StackLayout { Children = { header, body } }
                };
            }

            Grid CreateTwoColumnGrid(View left, View right) {
                Grid.SetColumn(left, 0);
                Grid.SetColumn(right, 1);
                return new Grid {
                    ColumnDefinitions = {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                    },
                    Children = { left, right }
                };
            }

            StackLayout CreateValueInput(Thickness margin, string captionPath, string valuePath, string stringFormat, bool numericKeyboard) {
                var caption = new Label {
                    Margin = new Thickness(2, 0, 0, 0),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 15
                };
                caption.SetBinding(Label.TextProperty, new Binding(captionPath));

                var entry = new CustomNumericEntry {
                    HeightRequest = 50,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                entry.SetValue(CustomNumericEntry.AllowFractionProperty, true);
                if (numericKeyboard)
                    entry.Keyboard = Keyboard.Numeric;
                entry.SetBinding(Entry.PlaceholderProperty, new Binding("regionPlaceholder"));
                entry.SetBinding(Entry.TextProperty, new Binding(valuePath, converter: nullableDoubleConverter, stringFormat: stringFormat));

                return new StackLayout {
                    Margin = margin,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children = {
                        caption,
                        new Frame {
                            Padding = new Thickness(0),
                            CornerRadius = 6,
                            Content = new StackLayout { Children = { entry } }
                        }
                    }
                };
            }
        }
    }
}
