/*
 * Builds a secondary square button, spaced 16 horizontally and 8 vertically, whose text, icon,
 * layout, enabled, loading and click command are bound to a square button item view model.
 */
using Selviria.IoM.UIFramework.ViewModels.Buttons;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework
{
	public partial class ButtonTemplates : ResourceDictionary
	{
		private static object LoadSecondarySquareButton()
		{
			SecondarySquareButton button = new SecondarySquareButton();
			button.Margin = new Thickness(16.0, 8.0);
			// nameof keeps these paths in step with renamed view model properties; they resolve
			// against whatever binding context the button later receives.
			button.SetBinding(TalroTor.TextProperty, nameof(SquareButtonItemViewModel.Text));
			button.SetBinding(TalroTor.ImageSourceProperty, nameof(SquareButtonItemViewModel.Icon));
			button.SetBinding(TalroTor.ContentLayoutProperty, nameof(SquareButtonItemViewModel.ContentLayout));
			button.SetBinding(TalroTor.IsEnabledProperty, nameof(SquareButtonItemViewModel.IsEnabled));
			button.SetBinding(TalroTor.IsLoadingProperty, nameof(SquareButtonItemViewModel.IsLoading));
			button.SetBinding(TalroTor.CommandProperty, nameof(SquareButtonItemViewModel.OnClickedCommand));
			return button;
		}
	}
}
