using System.Collections.Generic;
using System.Linq;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.FeatureSlider;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework
{
    /// <summary>
    /// One page of the feature slider: image, title, description bullets and an optional button.
    /// </summary>
    public class FeatureSliderItemView : ContentView
    {
        private readonly Image image;

        public FeatureSliderItemView()
        {
            image = new Image { HorizontalOptions = LayoutOptions.Center };
            // The bindings use property paths only, so they resolve against whichever view model
            // becomes the binding context.
            image.SetBinding(Image.SourceProperty, nameof(IFeatureSliderItemViewModel.ImageSource));

            var title = new Label { FontSize = 20, FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center };
            title.SetBinding(Label.TextProperty, nameof(IFeatureSliderItemViewModel.Title));

            var descriptions = new BulletinStackLayout();
            // The converter copies the sequence into a new list each time Descriptions changes.
            descriptions.SetBinding(BulletinStackLayout.ItemsProperty, new Binding(nameof(IFeatureSliderItemViewModel.Descriptions), converter: new ListConverter()));

            var button = new PrimaryRectButton();
            button.SetBinding(TalroTor.TextProperty, nameof(IFeatureSliderItemViewModel.ButtonTitle));
            button.SetBinding(TalroTor.CommandProperty, nameof(IFeatureSliderItemViewModel.ButtonCommand));
            button.SetBinding(IsVisibleProperty, nameof(IFeatureSliderItemViewModel.IsButtonVisible));

            Padding = new Thickness(Dimensions.Grid.Spacer.Scale2);
            // Child order is the top-to-bottom order on the page.
            Content = new StackLayout { Spacing = Dimensions.Grid.Spacer.Scale2, Children = { image, title, descriptions, button } };
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var viewModel = BindingContext.EnsureBindingContextOfType<IFeatureSliderItemViewModel>();
            // ImageSize is optional. Without it, the image keeps whatever size requests it already
            // had.
            if (viewModel?.ImageSize is Size size)
            {
                image.WidthRequest = size.Width;
                image.HeightRequest = size.Height;
            }
        }

        /// <summary>
        /// The bullet layout takes a list; the view model offers a read-only one.
        /// </summary>
        private sealed class ListConverter : IValueConverter
        {
            public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
                => (value as IEnumerable<BulletinViewModel>)?.ToList();

            public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
                => throw new System.NotSupportedException();
        }
    }
}
