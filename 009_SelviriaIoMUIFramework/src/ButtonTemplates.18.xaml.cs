/*
 * Builds the row template for circle-button lists: a TertiaryCircleButton is bound by property
 * name to a CircleButtonItemViewModel, wrapped in a ViewCell, and returned as an object.
 */
using Selviria.IoM.UIFramework.ViewModels.Buttons;
using SkiaSharp;
using Svg.Skia;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
    public partial class ButtonTemplates : ResourceDictionary
    {
        private static object LoadCircleButtonItemTemplate()
        {
            var button = new TertiaryCircleButton
            {
                Margin = new Thickness(16d, 8d)
            };
            // These paths resolve against the button's binding context, which it inherits from the
            // cell once it becomes the cell's View.
            button.SetBinding(TalroTor.TextProperty, nameof(CircleButtonItemViewModel.Text));
            button.SetBinding(TalroTor.ImageSourceProperty, nameof(CircleButtonItemViewModel.Icon));
            button.SetBinding(TalroTor.ContentLayoutProperty, nameof(CircleButtonItemViewModel.ContentLayout));
            button.SetBinding(TalroTor.IsEnabledProperty, nameof(CircleButtonItemViewModel.IsEnabled));
            button.SetBinding(TalroTor.IsLoadingProperty, nameof(CircleButtonItemViewModel.IsLoading));
            button.SetBinding(TalroTor.CommandProperty, nameof(CircleButtonItemViewModel.OnClickedCommand));

            var cell = new ViewCell();
            // The "." path binds to the binding source itself.
            cell.SetBinding(BindableObject.BindingContextProperty, ".");
            cell.View = button;
            return cell;
        }
    }
}
