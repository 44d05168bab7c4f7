/*
 * Builds a data template that creates a PrimaryRectButton for each item and binds its text, icon,
 * layout, enabled state, loading state and command to a ButtonItemViewModel's members by name.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Selviria.IoM.UIFramework.ViewModels.Buttons;

namespace Selviria.IoM.UIFramework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButtonTemplates : Xamarin.Forms.ResourceDictionary
    {
        internal static DataTemplate CreatePrimaryRectButtonTemplate()
        {
            // The factory lambda runs once for each templated item, so every item gets its own
            // button instance.
            return new DataTemplate(() =>
            {
                // Thickness(16, 8) means 16 units left and right and 8 top and bottom.
                var button = new PrimaryRectButton
                {
                    Margin = new Thickness(16d, 8d)
                };

                // Using nameof keeps these binding paths in step if ButtonItemViewModel members
                // are renamed.
                button.SetBinding(TalroTor.TextProperty, nameof(ButtonItemViewModel.Text));
                button.SetBinding(TalroTor.ImageSourceProperty, nameof(ButtonItemViewModel.Icon));
                button.SetBinding(TalroTor.ContentLayoutProperty, nameof(ButtonItemViewModel.ContentLayout));
                button.SetBinding(TalroTor.IsEnabledProperty, nameof(ButtonItemViewModel.IsEnabled));
                button.SetBinding(TalroTor.IsLoadingProperty, nameof(ButtonItemViewModel.IsLoading));
                button.SetBinding(TalroTor.CommandProperty, nameof(ButtonItemViewModel.OnClickedCommand));

                return button;
            });
        }
    }
}
