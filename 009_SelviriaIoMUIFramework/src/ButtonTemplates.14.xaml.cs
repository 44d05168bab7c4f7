/*
 * Builds a list-cell template that shows each item as a SecondarySquareButton, bound to the item's
 * text, icon, layout, enabled and loading state, and click command.
 */
using Selviria.IoM.UIFramework.Controls.Buttons;
using Selviria.IoM.UIFramework.ViewModels.Buttons;
using Selviria.IoM.UIFramework.Views.Buttons;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework {
    public partial class ButtonTemplates : ResourceDictionary {

        private static DataTemplate CreateSquareButtonItemTemplate() {
            // The factory runs for each cell the list creates, so every cell gets its own button.
            return new DataTemplate(() => {
                ViewCell cell = new ViewCell();
                // Binding "." makes the item itself the cell's context; the button inherits it, so
                // the property-name bindings below resolve against the item.
                cell.SetBinding(BindableObject.BindingContextProperty, ".");

                SecondarySquareButton button = new SecondarySquareButton();
                // Thickness(16, 8) gives 16 left and right and 8 top and bottom.
                button.SetValue(View.MarginProperty, new Thickness(16d, 8d));
                // nameof keeps these paths in step if a view-model property is renamed.
                button.SetBinding(TalroTor.TextProperty, nameof(SquareButtonItemViewModel.Text));
                button.SetBinding(TalroTor.ImageSourceProperty, nameof(SquareButtonItemViewModel.Icon));
                button.SetBinding(TalroTor.ContentLayoutProperty, nameof(SquareButtonItemViewModel.ContentLayout));
                button.SetBinding(TalroTor.IsEnabledProperty, nameof(SquareButtonItemViewModel.IsEnabled));
                button.SetBinding(TalroTor.IsLoadingProperty, nameof(SquareButtonItemViewModel.IsLoading));
                button.SetBinding(TalroTor.CommandProperty, nameof(SquareButtonItemViewModel.OnClickedCommand));

                cell.View = button;
                return cell;
            });
        }
    }
}
