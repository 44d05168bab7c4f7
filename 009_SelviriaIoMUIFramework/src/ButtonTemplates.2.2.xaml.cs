/*
 * Supplies a row template for lists of circle buttons. A margin-padded PrimaryCircleButton binds
 * its text, icon, layout, enabled, loading and command properties to CircleButtonItemViewModel
 * members and sits inside a ViewCell.
 */
using Selviria.IoM.UIFramework.ViewModels.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButtonTemplates : ResourceDictionary {
        public ButtonTemplates() {
            InitializeComponent();
        }

        private sealed class CircleButtonItemTemplateLoader {
            /// <summary>
            /// Each call builds a new button and cell, so every row gets its own instance.
            /// </summary>
            internal object LoadDataTemplate() {
                // Thickness(16, 8) gives 16 units left and right and 8 top and bottom.
                var button = new PrimaryCircleButton {
                    Margin = new Thickness(16d, 8d)
                };
                button.SetBinding(TalroTor.TextProperty, nameof(CircleButtonItemViewModel.Text));
                button.SetBinding(TalroTor.ImageSourceProperty, nameof(CircleButtonItemViewModel.Icon));
                button.SetBinding(TalroTor.ContentLayoutProperty, nameof(CircleButtonItemViewModel.ContentLayout));
                button.SetBinding(TalroTor.IsEnabledProperty, nameof(CircleButtonItemViewModel.IsEnabled));
                button.SetBinding(TalroTor.IsLoadingProperty, nameof(CircleButtonItemViewModel.IsLoading));
                button.SetBinding(TalroTor.CommandProperty, nameof(CircleButtonItemViewModel.OnClickedCommand));

                var cell = new ViewCell();
                // Binding "." makes the item itself the cell's context, which the button inherits
                // for its property paths.
                cell.SetBinding(BindableObject.BindingContextProperty, ".");
                cell.View = button;
                return cell;
            }
        }
    }
}
