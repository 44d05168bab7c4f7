/*
 * Builds, in code, the visual template for one diary carousel item on this page. Each item becomes
 * a vertical stack of images, labels and content views bound to a DiaryCarouselItem. Some bindings
 * use nameof on the item's own properties. Others use dotted paths into its DiaryModel and
 * ArgusXtItem. The constructor only loads the page's XAML.
 */
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Constants;
using SpreaderToolbox.Core.Models.Features;
using SpreaderToolbox.Core.Resources.Translations;
using SpreaderToolbox.Models.UI.CustomListItems;
using SpreaderToolbox.ViewModels.DiaryFolder;
using Nito.AsyncEx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.DiaryFolder
{
    [FeatureAttribute(FeatureType.DiaryOverview)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiaryOverviewPage : BaseContentPage
    {
        public DiaryOverviewPage()
        {
            // Loads the compiled XAML, so it must run before any named XAML element is used.
            InitializeComponent();
        }

        private static DataTemplate CreateDiaryCarouselItemTemplate()
        {
            // The factory runs each time the template creates content, so every carousel item gets
            // its own fresh set of views.
            return new DataTemplate(() =>
            {
                var machineImage = new Image();
                // Paths written with nameof stay in sync if DiaryCarouselItem properties are
                // renamed. String paths such as "DiaryModel.MaterialName" are not checked at
                // compile time and simply display nothing once they break.
                machineImage.SetBinding(Image.SourceProperty, nameof(DiaryCarouselItem.MachineImageSource));

                var materialImage = new Image();
                materialImage.SetBinding(Image.SourceProperty, nameof(DiaryCarouselItem.MaterialImageSource));

                var materialIcon = new Image();
                materialIcon.SetBinding(Image.SourceProperty, nameof(DiaryCarouselItem.IconMaterialSource));

                var materialNameLabel = new Label();
                materialNameLabel.SetBinding(Label.TextProperty, "DiaryModel.MaterialName");

                var spreaderIcon = new Image();
                spreaderIcon.SetBinding(Image.SourceProperty, nameof(DiaryCarouselItem.IconSpreaderSource));

                var machineNameLabel = new Label();
                machineNameLabel.SetBinding(Label.TextProperty, "DiaryModel.MachineProfile.Name");

                var workingWidthIcon = new Image();
                workingWidthIcon.SetBinding(Image.SourceProperty, nameof(DiaryCarouselItem.IconWorkingWidthSource));

                var workingWidthLabel = new Label();
                workingWidthLabel.SetBinding(Label.TextProperty, "DiaryModel.CurrentSpreadSetting.WorkingWidth");

                var spreadVolumeView = new ContentView();
                // Setting BindingContext instead of Content makes SpreadVolumeItem the context for
                // anything placed inside this view.
                spreadVolumeView.SetBinding(BindableObject.BindingContextProperty, nameof(DiaryCarouselItem.SpreadVolumeItem));

                var noteView = new ContentView();
                noteView.SetBinding(BindableObject.BindingContextProperty, nameof(DiaryCarouselItem.NoteItem));

                var argusXtView = new ContentView();
                argusXtView.SetBinding(BindableObject.BindingContextProperty, nameof(DiaryCarouselItem.ArgusXtItem));

                var startArgusXtButton = new Button();
                // The button keeps the carousel item as its context, so its text and visibility go
                // through the ArgusXtItem path while its command comes from the item itself.
                startArgusXtButton.SetBinding(Button.TextProperty, "ArgusXtItem.StartArgusXtButtonText");
                startArgusXtButton.SetBinding(Button.CommandProperty, nameof(DiaryCarouselItem.StartArgusXTCommand));
                startArgusXtButton.SetBinding(VisualElement.IsVisibleProperty, "ArgusXtItem.StartArgusXtButtonVisibility");

                var argusXtLayout = new StackLayout
                {
                    Children = { argusXtView, startArgusXtButton }
                };
                // Hiding this layout also hides the button, so the button appears only when both
                // IsVisible and StartArgusXtButtonVisibility are true.
                argusXtLayout.SetBinding(VisualElement.IsVisibleProperty, "ArgusXtItem.IsVisible");

                var createdAtLabel = new Label();
                // No StringFormat or converter is set, so the dates show in their default string
                // form.
                createdAtLabel.SetBinding(Label.TextProperty, "DiaryModel.CreatedAt");

                var lastUsedLabel = new Label();
                lastUsedLabel.SetBinding(Label.TextProperty, "DiaryModel.LastUsed");

                // StackLayout defaults to vertical, so the order of these children is the
                // top-to-bottom order on screen.
                return new StackLayout
                {
                    Children =
                    {
                        machineImage,
                        materialImage,
                        materialIcon,
                        materialNameLabel,
                        spreaderIcon,
                        machineNameLabel,
                        workingWidthIcon,
                        workingWidthLabel,
                        spreadVolumeView,
                        noteView,
                        argusXtLayout,
                        createdAtLabel,
                        lastUsedLabel
                    }
                };
            });
        }
    }
}
