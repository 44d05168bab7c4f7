/*
 * Defines a compiled XAML resource dictionary of button templates, plus a helper that builds a
 * list cell hosting a tertiary button bound to a button item view model.
 */
using Selviria.IoM.UIFramework.ViewModels.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButtonTemplates : ResourceDictionary
    {
        public ButtonTemplates()
        {
            // Loads the compiled XAML resources into this dictionary.
            InitializeComponent();
        }

        private static ViewCell CreateTertiaryButtonItemCell()
        {
            var button = new TertiaryRectButton
            {
                Margin = new Thickness(16, 8)
            };
            // Each path names a ButtonItemViewModel property, so these bindings resolve only when
            // the button's context is such a view model.
            button.SetBinding(TalroTor.TextProperty, nameof(ButtonItemViewModel.Text));
            button.SetBinding(TalroTor.ImageSourceProperty, nameof(ButtonItemViewModel.Icon));
            button.SetBinding(TalroTor.ContentLayoutProperty, nameof(ButtonItemViewModel.ContentLayout));
            button.SetBinding(TalroTor.IsEnabledProperty, nameof(ButtonItemViewModel.IsEnabled));
            button.SetBinding(TalroTor.IsLoadingProperty, nameof(ButtonItemViewModel.IsLoading));
            button.SetBinding(TalroTor.CommandProperty, nameof(ButtonItemViewModel.OnClickedCommand));

            var cell = new ViewCell
            {
                View = button
            };
            // Path "." binds to the whole source object rather than to one of its properties.
            cell.SetBinding(BindableObject.BindingContextProperty, ".");
            return cell;
        }
    }
}
