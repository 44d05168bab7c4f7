/*
 * Builds a list cell for one square button item: a ViewCell holding a PrimarySquareButton whose
 * properties bind to SquareButtonItemViewModel members.
 */
using Selviria.IoM.UIFramework.ViewModels.Buttons;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
    public partial class ButtonTemplates : ResourceDictionary
    {
        private static object LoadSquareButtonItemCell()
        {
            var cell = new ViewCell();
            // Gives each created cell its own name scope, so element names inside one cell don't
            // clash with other cells.
            NameScope.SetNameScope(cell, new Xamarin.Forms.Internals.NameScope());
            // The "." path makes the item itself the cell's context; the button inherits it, so
            // the paths below resolve against the item.
            cell.SetBinding(BindableObject.BindingContextProperty, new Binding("."));

            var button = new PrimarySquareButton
            {
                Margin = new Thickness(16d, 8d)
            };
            button.SetBinding(TalroTor.TextProperty, new Binding(nameof(SquareButtonItemViewModel.Text)));
            button.SetBinding(TalroTor.ImageSourceProperty, new Binding(nameof(SquareButtonItemViewModel.Icon)));
            button.SetBinding(TalroTor.ContentLayoutProperty, new Binding(nameof(SquareButtonItemViewModel.ContentLayout)));
            button.SetBinding(TalroTor.IsEnabledProperty, new Binding(nameof(SquareButtonItemViewModel.IsEnabled)));
            button.SetBinding(TalroTor.IsLoadingProperty, new Binding(nameof(SquareButtonItemViewModel.IsLoading)));
            // Clicks run the item's command.
            button.SetBinding(TalroTor.CommandProperty, new Binding(nameof(SquareButtonItemViewModel.OnClickedCommand)));

            cell.View = button;
            return cell;
        }
    }
}
