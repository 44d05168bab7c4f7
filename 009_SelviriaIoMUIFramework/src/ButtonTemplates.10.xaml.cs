/*
 * Builds a list cell holding a secondary rectangular button whose text, icon, layout, enabled,
 * loading and click command all come from a ButtonItemViewModel item, with the cell passing that
 * item down to the button.
 */
using Xamarin.Forms;

using Selviria.IoM.UIFramework.ViewModels.Buttons;

namespace Selviria.IoM.UIFramework
{
	public partial class ButtonTemplates : ResourceDictionary
	{
	    private static object LoadSecondaryButtonTemplate()
	    {
		    var button = new SecondaryRectButton
		    {
			    Margin = new Thickness(16, 8)
		    };
		    // Each path is a ButtonItemViewModel property name, resolved against the button's
		    // binding context, which it inherits from the cell.
		    button.SetBinding(TalroTor.TextProperty, new Binding(nameof(ButtonItemViewModel.Text)));
		    button.SetBinding(TalroTor.ImageSourceProperty, new Binding(nameof(ButtonItemViewModel.Icon)));
		    button.SetBinding(TalroTor.ContentLayoutProperty, new Binding(nameof(ButtonItemViewModel.ContentLayout)));
		    button.SetBinding(TalroTor.IsEnabledProperty, new Binding(nameof(ButtonItemViewModel.IsEnabled)));
		    button.SetBinding(TalroTor.IsLoadingProperty, new Binding(nameof(ButtonItemViewModel.IsLoading)));
		    button.SetBinding(TalroTor.CommandProperty, new Binding(nameof(ButtonItemViewModel.OnClickedCommand)));

		    var cell = new ViewCell();
		    // The "." path binds to the whole source object, so the cell's context is the item
		    // itself.
		    cell.SetBinding(BindableObject.BindingContextProperty, new Binding("."));
		    cell.View = button;
		    return cell;
	    }
	}
}
