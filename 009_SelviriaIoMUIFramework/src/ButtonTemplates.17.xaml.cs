/*
 * Builds a TertiaryCircleButton with a fixed margin and binds its text, icon, layout, enabled,
 * loading and command properties to CircleButtonItemViewModel members by name.
 */
using Selviria.IoM.UIFramework.ViewModels.Buttons;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework {
    public partial class ButtonTemplates : ResourceDictionary {
        internal static object LoadCircleButtonItemTemplate() {
            var button = new TertiaryCircleButton();
            // Thickness(16, 8) gives 16 left and right, 8 top and bottom.
            button.SetValue(View.MarginProperty, new Thickness(16d, 8d));
            // nameof keeps these paths in step with view model renames; they resolve against the
            // button's BindingContext.
            button.SetBinding(TalroTor.TextProperty, nameof(CircleButtonItemViewModel.Text));
            button.SetBinding(TalroTor.ImageSourceProperty, nameof(CircleButtonItemViewModel.Icon));
            button.SetBinding(TalroTor.ContentLayoutProperty, nameof(CircleButtonItemViewModel.ContentLayout));
            button.SetBinding(TalroTor.IsEnabledProperty, nameof(CircleButtonItemViewModel.IsEnabled));
            button.SetBinding(TalroTor.IsLoadingProperty, nameof(CircleButtonItemViewModel.IsLoading));
            button.SetBinding(TalroTor.CommandProperty, nameof(CircleButtonItemViewModel.OnClickedCommand));
            return button;
        }
    }
}
