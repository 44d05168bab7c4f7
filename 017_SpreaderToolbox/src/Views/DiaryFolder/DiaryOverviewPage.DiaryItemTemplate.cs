/*
 * Builds in code the view tree for one diary entry card and returns it, wrapped in padding. Most
 * bindings use relative paths, so they resolve against whatever object becomes the returned view's
 * BindingContext: images, icon sources, diary model fields and sub-item contexts. The long-press
 * tap command is the exception: it is bound to the page itself. Drag start and drop completion go
 * to the page's own handlers. Every call creates a fresh, unshared set of controls, and only the
 * colour and font size locals are reused across labels.
 */
using Xamarin.Forms;
using SpreaderToolbox.Models.UI.Effects;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Views.Components;

namespace SpreaderToolbox.Views.DiaryFolder
{
    public partial class DiaryOverviewPage : BaseContentPage
    {
        /// <summary>
        /// Sizes stack outward: 40 left and right plus 10 top and bottom padding on the container,
        /// 0 on the frame, and 20 margin on the card. Card content therefore sits 60 units in from
        /// each side edge and 30 from the top and bottom.
        /// </summary>
        private View LoadDiaryItemTemplate()
        {
            // Computed once and shared by all four timestamp labels at the bottom of the card.
            var timeStampColor = Color.FromRgb(200, 200, 200);
            var microFontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));

            var contentView = new ContentView
            {
                Padding = new Thickness(40, 10, 40, 10)
            };

            var frame = new Frame
            {
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                CornerRadius = 10f,
                HasShadow = true,
                HorizontalOptions = LayoutOptions.Fill,
                IsClippedToBounds = true,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The source is the page, not the card's own context. The path therefore reads
            // ItemTappedCommand from the page's BindingContext, while the card's data context is
            // the entry item; a plain relative path would look for the command on the entry.
            frame.SetBinding(LongPressEffect.ClickCommandProperty, new Binding("BindingContext.ItemTappedCommand", source: this));
            // The effect is added after its command binding is set on the frame, and it is the
            // effect that reads ClickCommandProperty from the frame.
            frame.Effects.Add(new LongPressEffect());

            var dragGestureRecognizer = new DragGestureRecognizer { CanDrag = true };
            // Both handlers are instance methods of this page, so each card built here subscribes
            // the same page to its drag events.
            dragGestureRecognizer.DragStarting += DragGestureRecognizer_OnDragStarting;
            dragGestureRecognizer.DropCompleted += DragGestureRecognizer_OnDropCompleted;
            frame.GestureRecognizers.Add(dragGestureRecognizer);

            var cardLayout = new StackLayout
            {
                Margin = new Thickness(20),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var imageLayout = new StackLayout
            {
                Margin = new Thickness(6, 0),
                Orientation = StackOrientation.Horizontal
            };
            // Both images request the same height of 59. StartAndExpand and EndAndExpand push the
            // machine and material pictures to opposite ends of the row.
            var machineImage = new Image
            {
                HeightRequest = 59,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            machineImage.SetBinding(Image.SourceProperty, "MachineImageSource");
            imageLayout.Children.Add(machineImage);
            var materialImage = new Image
            {
                HeightRequest = 59,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            materialImage.SetBinding(Image.SourceProperty, "MaterialImageSource");
            imageLayout.Children.Add(materialImage);
            cardLayout.Children.Add(imageLayout);

            var materialLayout = new StackLayout
            {
                Margin = new Thickness(6, 10, 6, 0),
                Orientation = StackOrientation.Horizontal
            };
            var materialIcon = new Image { WidthRequest = 32 };
            materialIcon.SetBinding(Image.SourceProperty, "IconMaterialSource");
            materialLayout.Children.Add(materialIcon);
            // The label is placed inside a ScrollView. Content longer than the space allowed can
            // then be scrolled instead of growing the row.
            var materialNameScrollView = new ScrollView
            {
                Margin = new Thickness(15, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center
            };
            var materialNameLabel = new Label
            {
                HeightRequest = 50,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            materialNameLabel.SetBinding(Label.TextProperty, "DiaryModel.MaterialName");
            materialNameScrollView.Content = materialNameLabel;
            materialLayout.Children.Add(materialNameScrollView);
            cardLayout.Children.Add(materialLayout);

            cardLayout.Children.Add(new DividerView());

            // Wrap with SpaceBetween keeps the spreader name at the left and the working width at
            // the right on one line. When the two do not fit side by side, the second group moves
            // to a new line.
            var machineLayout = new FlexLayout
            {
                Wrap = FlexWrap.Wrap,
                JustifyContent = FlexJustify.SpaceBetween,
                Margin = new Thickness(6, 5),
                MinimumHeightRequest = 35,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var spreaderLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            var spreaderIcon = new Image { WidthRequest = 32 };
            spreaderIcon.SetBinding(Image.SourceProperty, "IconSpreaderSource");
            spreaderLayout.Children.Add(spreaderIcon);
            var machineNameLabel = new Label
            {
                Margin = new Thickness(5, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            machineNameLabel.SetBinding(Label.TextProperty, "DiaryModel.MachineProfile.Name");
            spreaderLayout.Children.Add(machineNameLabel);
            machineLayout.Children.Add(spreaderLayout);

            var workingWidthLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            var workingWidthIcon = new Image { WidthRequest = 32 };
            workingWidthIcon.SetBinding(Image.SourceProperty, "IconWorkingWidthSource");
            workingWidthLayout.Children.Add(workingWidthIcon);
            var workingWidthLabel = new Label
            {
                Margin = new Thickness(5, 0, 10, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            // A non-string value here is shown through the binding's default string conversion,
            // since no format is given.
            workingWidthLabel.SetBinding(Label.TextProperty, "DiaryModel.CurrentSpreadSetting.WorkingWidth");
            workingWidthLayout.Children.Add(workingWidthLabel);
            machineLayout.Children.Add(workingWidthLayout);
            cardLayout.Children.Add(machineLayout);

            cardLayout.Children.Add(new DividerView());

            var spreadVolumeView = new TextItemView();
            // The sub-view gets its own BindingContext, the item's SpreadVolumeItem. Bindings
            // inside TextItemView then resolve against that object, not the whole entry.
            spreadVolumeView.SetBinding(BindableObject.BindingContextProperty, "SpreadVolumeItem");
            cardLayout.Children.Add(spreadVolumeView);

            cardLayout.Children.Add(new DividerView());

            var noteView = new TextItemView();
            noteView.SetBinding(BindableObject.BindingContextProperty, "NoteItem");
            cardLayout.Children.Add(noteView);

            var argusXtDivider = new DividerView();
            // Visibility follows the same flag the ArgusXt item exposes, so the separator
            // disappears together with that section's data.
            argusXtDivider.SetBinding(VisualElement.IsVisibleProperty, "ArgusXtItem.IsVisible");
            cardLayout.Children.Add(argusXtDivider);

            var argusXtView = new ArgusXtTextItemView();
            argusXtView.SetBinding(BindableObject.BindingContextProperty, "ArgusXtItem");
            cardLayout.Children.Add(argusXtView);

            // Text, command and visibility are bound through properties declared on
            // Selviria.IoM.UIFramework.TalroTor. The command path is relative, so
            // StartArgusXTCommand is read from the entry's context, unlike the tap command above.
            var startArgusXtButton = new Selviria.IoM.UIFramework.SecondaryRectButton
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            startArgusXtButton.SetBinding(Selviria.IoM.UIFramework.TalroTor.TextProperty, "ArgusXtItem.StartArgusXtButtonText");
            startArgusXtButton.SetBinding(Selviria.IoM.UIFramework.TalroTor.CommandProperty, "StartArgusXTCommand");
            startArgusXtButton.SetBinding(VisualElement.IsVisibleProperty, "ArgusXtItem.StartArgusXtButtonVisibility");
            cardLayout.Children.Add(startArgusXtButton);

            // The date row is always added last, so it stays at the bottom of the card under any
            // optional ArgusXt content.
            var dateLayout = new StackLayout
            {
                Margin = new Thickness(0, 15, 0, 8),
                Orientation = StackOrientation.Horizontal
            };

            var createdAtLayout = new StackLayout
            {
                Spacing = 2,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            var createdAtTitleLabel = new Label
            {
                FontSize = microFontSize,
                Text = AppResources.TimeStampAddedAt,
                TextColor = timeStampColor
            };
            createdAtLayout.Children.Add(createdAtTitleLabel);
            var createdAtLabel = new Label
            {
                FontSize = microFontSize,
                TextColor = timeStampColor
            };
            // The format shows the creation date as two-digit day, month and year separated by
            // dots. Time of day is dropped.
            createdAtLabel.SetBinding(Label.TextProperty, "DiaryModel.CreatedAt", stringFormat: "{0:dd.MM.yy}");
            createdAtLayout.Children.Add(createdAtLabel);
            dateLayout.Children.Add(createdAtLayout);

            // End without expansion, combined with StartAndExpand on the created-at group, places
            // the last-used stamp at the right edge. The created-at group takes the remaining
            // width on the left.
            var lastUsedLayout = new StackLayout
            {
                Spacing = 2,
                HorizontalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Horizontal
            };
            var lastUsedTitleLabel = new Label
            {
                FontSize = microFontSize,
                Text = AppResources.DiaryOverviewLastUsage,
                TextColor = timeStampColor
            };
            lastUsedLayout.Children.Add(lastUsedTitleLabel);
            var lastUsedLabel = new Label
            {
                FontSize = microFontSize,
                TextColor = timeStampColor
            };
            // The same two-digit day.month.year format is used as for the creation date, so both
            // stamps line up visually.
            lastUsedLabel.SetBinding(Label.TextProperty, "DiaryModel.LastUsed", stringFormat: "{0:dd.MM.yy}");
            lastUsedLayout.Children.Add(lastUsedLabel);
            dateLayout.Children.Add(lastUsedLayout);

            cardLayout.Children.Add(dateLayout);

            // Assembly runs inside out: the card goes into the rounded, shadowed frame, and the
            // frame goes into the padded container returned to the caller.
            frame.Content = cardLayout;
            contentView.Content = frame;
            return contentView;
        }
    }
}
