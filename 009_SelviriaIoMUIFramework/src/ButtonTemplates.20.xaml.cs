/*
 * Builds, in code, a list cell for a square-button item: a ViewCell holding a TertiarySquareButton
 * with a fixed margin, whose text, icon, layout, enabled, loading and command values are bound by
 * path to a SquareButtonItemViewModel. Each call to LoadDataTemplate returns a new cell.
 */
using Selviria.IoM.UIFramework.ViewModels.Buttons;
using Microsoft.Toolkit.Mvvm.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Views/Resources/ButtonTemplates.xaml")]
    public partial class ButtonTemplates : ResourceDictionary
    {
        private sealed partial class SquareButtonItemTemplate
        {
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                // Binding "." makes the cell's context the data item it receives, so the button
                // that inherits it resolves every path below against that item.
                cell.SetBinding(BindableObject.BindingContextProperty, new Binding("."));

                var button = new TertiarySquareButton
                {
                    Margin = new Thickness(16, 8)
                };
                // nameof keeps each binding path in step with the view model's property names when
                // the code compiles.
                button.SetBinding(TalroTor.TextProperty, nameof(SquareButtonItemViewModel.Text));
                button.SetBinding(TalroTor.ImageSourceProperty, nameof(SquareButtonItemViewModel.Icon));
                button.SetBinding(TalroTor.ContentLayoutProperty, nameof(SquareButtonItemViewModel.ContentLayout));
                button.SetBinding(TalroTor.IsEnabledProperty, nameof(SquareButtonItemViewModel.IsEnabled));
                button.SetBinding(TalroTor.IsLoadingProperty, nameof(SquareButtonItemViewModel.IsLoading));
                button.SetBinding(TalroTor.CommandProperty, nameof(SquareButtonItemViewModel.OnClickedCommand));

                cell.View = button;
                return cell;
            }
        }
    }
}
