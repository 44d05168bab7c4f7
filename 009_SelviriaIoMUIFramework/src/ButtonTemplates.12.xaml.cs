/*
 * Builds a list cell that wraps a SecondaryCircleButton, binding the button's text, icon, layout,
 * enabled, loading and click command to properties of whatever object the cell is given as binding
 * context.
 */
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.ViewModels.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
	public partial class ButtonTemplates : ResourceDictionary
	{
		private sealed class SecondaryCircleTemplate
		{
			internal object LoadDataTemplate ()
			{
				var secondaryCircleButton = new SecondaryCircleButton();
				var secondaryCircleView = new ViewCell();

				// The "." path binds the cell's context to the source object itself.
				secondaryCircleView.SetBinding(ViewCell.BindingContextProperty, new Binding("."));
				secondaryCircleButton.Margin = new Thickness(16, 8);
				secondaryCircleButton.SetBinding(TalroTor.TextProperty, "Text");
				secondaryCircleButton.SetBinding(TalroTor.ImageSourceProperty, "Icon");
				secondaryCircleButton.SetBinding(TalroTor.ContentLayoutProperty, "ContentLayout");
				secondaryCircleButton.SetBinding(TalroTor.IsEnabledProperty, "IsEnabled");
				secondaryCircleButton.SetBinding(TalroTor.IsLoadingProperty, "IsLoading");
				secondaryCircleButton.SetBinding(TalroTor.CommandProperty, "OnClickedCommand");
				// The button has no context of its own, so it inherits the cell's and its bindings
				// resolve against that item.
				secondaryCircleView.View = secondaryCircleButton;
				return secondaryCircleView;
			}
		}
	}
}
