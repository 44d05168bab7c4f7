/*
 * Creates a PrimaryCircleButton with a fixed margin and binds its text, image, layout, enabled,
 * loading and command properties to the same-named members of CircleButtonItemViewModel, returning
 * it as an untyped object.
 */
using Selviria.IoM.UIFramework.ViewModels.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework {
    [XamlFilePath("Views/Resources/ButtonTemplates.xaml")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButtonTemplates : ResourceDictionary {
        internal static object LoadDataTemplate() {
            PrimaryCircleButton primaryCircleButton = new PrimaryCircleButton();
            // Two-value Thickness gives 16 on left and right, 8 on top and bottom.
            primaryCircleButton.SetValue(View.MarginProperty, new Thickness(16, 8));
            // Bindings set no source, so they resolve against the button's BindingContext; nameof
            // keeps each path matching the view-model property.
            primaryCircleButton.SetBinding(TalroTor.TextProperty, nameof(CircleButtonItemViewModel.Text));
            primaryCircleButton.SetBinding(TalroTor.ImageSourceProperty, nameof(CircleButtonItemViewModel.Icon));
            primaryCircleButton.SetBinding(TalroTor.ContentLayoutProperty, nameof(CircleButtonItemViewModel.ContentLayout));
            primaryCircleButton.SetBinding(TalroTor.IsEnabledProperty, nameof(CircleButtonItemViewModel.IsEnabled));
            primaryCircleButton.SetBinding(TalroTor.IsLoadingProperty, nameof(CircleButtonItemViewModel.IsLoading));
            primaryCircleButton.SetBinding(TalroTor.CommandProperty, nameof(CircleButtonItemViewModel.OnClickedCommand));
            return primaryCircleButton;
        }
    }
}
