/*
 * Builds the diary overview page in code as a four-row grid holding a delete drop zone, a diary
 * carousel or empty placeholder, a loading spinner, a header and a new-diary button, all bound by
 * name to view model properties.
 */
using System;
using System.Windows.Input;
using PanCardView;
using Prism.Navigation;
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models.Features;
using SpreaderToolbox.Models.UI.CustomControls;
using SpreaderToolbox.Resx;
using SpreaderToolbox.ViewModels.DiaryFolder;
using SpreaderToolbox.Views.CustomViews;
using SpreaderToolbox.Views.CustomViews.DiaryViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.DiaryFolder
{
	public partial class DiaryOverviewPage : BaseContentPage
	{
        //Fields
        SwipeGestureRecognizer swipeGestureRecognizer;

        /// <summary>
        /// Uses LayoutGrid, so call this only after InitializeComponent has built the grid.
        /// </summary>
        private void AddSwipeGesture()
		{
            //Set GestureRecognizer
            swipeGestureRecognizer = new SwipeGestureRecognizer { Direction = SwipeDirection.Left | SwipeDirection.Right };
            swipeGestureRecognizer.Swiped += OnSwiped;
            LayoutGrid.GestureRecognizers.Add(swipeGestureRecognizer);
        }

        /// <summary>
        /// The scroll view spans rows 1 and 2 with 50 top padding, so the translucent header in row
        /// 1, added later, draws over its top.
        /// </summary>
        private void InitializeComponent()
        {
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
            BackgroundColor = Color.FromHex("#EBEBEB");
            outerPage = this;

            var notConverter = (IValueConverter)Application.Current.Resources["notConverter"];

            LayoutGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            LayoutGrid.RowDefinitions.Add(new RowDefinition());
            LayoutGrid.RowDefinitions.Add(new RowDefinition { Height = 50 });
            LayoutGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            LayoutGrid.RowDefinitions.Add(new RowDefinition { Height = 60 });

            // Drop zone for deleting diaries
            var deleteImage = new Image
            {
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            deleteImage.SetBinding(Image.SourceProperty, "DeleteSource");

            var deleteDropRecognizer = new DropGestureRecognizer { AllowDrop = true };
            deleteDropRecognizer.SetBinding(DropGestureRecognizer.DropCommandProperty, "deleteDiaryCommand");

            var deleteFrame = new Frame
            {
                Padding = 0,
                BackgroundColor = Color.FromHex("#45444444"),
                BorderColor = Color.FromHex("#FE6A00"),
                CornerRadius = 10,
                HeightRequest = 90,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = deleteImage
            };
            deleteFrame.GestureRecognizers.Add(deleteDropRecognizer);

            SpecialBar = new StackLayout
            {
                Padding = new Thickness(5, 10, 15, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            SpecialBar.SetBinding(VisualElement.IsVisibleProperty, "specialBarVisible");
            SpecialBar.Children.Add(deleteFrame);
            Grid.SetRow(SpecialBar, 0);
            LayoutGrid.Children.Add(SpecialBar);

            // Diary cards
            var contentLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            contentLayout.Children.Add(new DiaryFilterView { Margin = new Thickness(32, 0, 32, 0) });

            var coverFlow = new CoverFlowView
            {
                IsCyclical = false,
                PositionShiftValue = 60,
                VerticalOptions = LayoutOptions.Start,
                ItemTemplate = new DataTemplate(LoadDiaryItemTemplate)
            };
            coverFlow.SetBinding(CardsView.IsAutoInteractionRunningProperty, "isAutoAnimationRunning");
            coverFlow.SetBinding(CardsView.IsUserInteractionRunningProperty, "isUserInteractionRunning");
            coverFlow.SetBinding(CardsView.ItemsSourceProperty, "DiaryItems");
            coverFlow.SetBinding(CardsView.SelectedIndexProperty, "currentIndex");

            var carouselStepper = new CarouselStepper();
            carouselStepper.SetBinding(CarouselStepper.CurrentIndexProperty, "currentIndex");
            carouselStepper.SetBinding(CarouselStepper.ItemCountProperty, "itemCount");

            var itemsLayout = new StackLayout();
            itemsLayout.SetBinding(VisualElement.IsVisibleProperty, "itemsAvailable");
            itemsLayout.Children.Add(coverFlow);
            itemsLayout.Children.Add(carouselStepper);
            contentLayout.Children.Add(itemsLayout);

            // Placeholder shown when there is no diary
            var plusTapRecognizer = new TapGestureRecognizer();
            plusTapRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, "NewDiaryCommand");

            var plusLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 40,
                HorizontalOptions = LayoutOptions.Center,
                Text = "+",
                TextColor = Color.FromHex("#FE6A00"),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            var plusFrame = new Frame
            {
                Margin = new Thickness(32, 0, 32, 11),
                Padding = 0,
                BackgroundColor = Color.White,
                CornerRadius = 5,
                HeightRequest = 60,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 80,
                Content = plusLabel
            };
            plusFrame.GestureRecognizers.Add(plusTapRecognizer);

            var noDiaryLayout = new StackLayout
            {
                Margin = new Thickness(5, 5, 5, 5),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            noDiaryLayout.Children.Add(plusFrame);
            noDiaryLayout.Children.Add(new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Text = AppResources.NoDiary,
                VerticalOptions = LayoutOptions.Center
            });

            var noDiaryFrame = new Frame
            {
                Margin = new Thickness(32, 0, 32, 0),
                Padding = 0,
                BackgroundColor = Color.Transparent,
                BorderColor = Color.LightGray,
                CornerRadius = 10,
                HasShadow = false,
                HeightRequest = 391,
                HorizontalOptions = LayoutOptions.Fill,
                IsClippedToBounds = true,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 311,
                Content = noDiaryLayout
            };
            noDiaryFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("itemsAvailable", converter: notConverter));
            contentLayout.Children.Add(noDiaryFrame);

            var scrollView = new ScrollView
            {
                Padding = new Thickness(0, 50, 0, 0),
                Content = contentLayout
            };
            scrollView.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading", converter: notConverter));
            Grid.SetRow(scrollView, 1);
            Grid.SetRowSpan(scrollView, 2);
            LayoutGrid.Children.Add(scrollView);

            // Loading indicator
            var loadingIndicator = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = true,
                Color = Color.FromHex("#FE6A00")
            };
            loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");
            Grid.SetRow(loadingIndicator, 2);
            LayoutGrid.Children.Add(loadingIndicator);

            var headerView = new HeaderView { BackgroundColor = Color.FromHex("#D5EBEBEB") };
            Grid.SetRow(headerView, 1);
            LayoutGrid.Children.Add(headerView);

            // New diary button
            var newDiaryButton = new SelviriaButton
            {
                Margin = new Thickness(32, 0, 32, 11),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            newDiaryButton.SetBinding(SelviriaButton.IsBusyProperty, "navigating");
            newDiaryButton.SetValue(SelviriaButton.IsEnabledProperty, true);
            newDiaryButton.SetValue(SelviriaButton.IsFirstProperty, true);
            newDiaryButton.SetBinding(SelviriaButton.TapCommandProperty, "NewDiaryCommand");
            newDiaryButton.SetValue(SelviriaButton.TextProperty, AppResources.NewDiary);
            newDiaryButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading", converter: notConverter));
            Grid.SetRow(newDiaryButton, 3);
            LayoutGrid.Children.Add(newDiaryButton);

            Content = LayoutGrid;
        }

        void OnSwiped(object sender, SwipedEventArgs e)
        {
        }





    }
}
