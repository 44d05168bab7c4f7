/*
 * Builds a tertiary rectangular button whose text, icon, layout, enabled and loading state and
 * click command are bound to matching ButtonItemViewModel properties, and returns it as a template
 * item.
 */
using Selviria.IoM.UIFramework.ViewModels.Buttons;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework
{
    public partial class ButtonTemplates : ResourceDictionary
    {
        private static object LoadTertiaryRectButtonItemTemplate()
        {
            TertiaryRectButton button = new TertiaryRectButton();
            // The two-value Thickness sets 16 left and right and 8 top and bottom.
            button.SetValue(View.MarginProperty, new Thickness(16.0, 8.0));

            // These paths are resolved against whatever binding context the button receives later.
            button.SetBinding(TalroTor.TextProperty, nameof(ButtonItemViewModel.Text));
            button.SetBinding(TalroTor.ImageSourceProperty, nameof(ButtonItemViewModel.Icon));
            button.SetBinding(TalroTor.ContentLayoutProperty, nameof(ButtonItemViewModel.ContentLayout));
            button.SetBinding(TalroTor.IsEnabledProperty, nameof(ButtonItemViewModel.IsEnabled));
            button.SetBinding(TalroTor.IsLoadingProperty, nameof(ButtonItemViewModel.IsLoading));
            button.SetBinding(TalroTor.CommandProperty, nameof(ButtonItemViewModel.OnClickedCommand));

            return button;
        }
    }
}
