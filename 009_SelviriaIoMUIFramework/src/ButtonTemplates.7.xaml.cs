/*
 * Builds a data template that makes one square button per item, with text, icon, layout, enabled,
 * loading and click command bound to the matching SquareButtonItemViewModel properties.
 */
using Selviria.IoM.UIFramework.ViewModels.Buttons;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework
{
	public partial class ButtonTemplates : ResourceDictionary
	{
		internal static DataTemplate CreateSquareButtonItemTemplate()
		{
			// The factory runs once per item, so each item gets its own button, bound to that
			// item's context.
			return new DataTemplate(() =>
			{
				var primarySquareButton = new PrimarySquareButton();
				// Thickness(16, 8) means 16 left and right, 8 top and bottom.
				primarySquareButton.SetValue(View.MarginProperty, new Thickness(16, 8));
				// The nameof paths are resolved at runtime against the item's binding context.
				primarySquareButton.SetBinding(TalroTor.TextProperty, nameof(SquareButtonItemViewModel.Text));
				primarySquareButton.SetBinding(TalroTor.ImageSourceProperty, nameof(SquareButtonItemViewModel.Icon));
				primarySquareButton.SetBinding(TalroTor.ContentLayoutProperty, nameof(SquareButtonItemViewModel.ContentLayout));
				primarySquareButton.SetBinding(TalroTor.IsEnabledProperty, nameof(SquareButtonItemViewModel.IsEnabled));
				primarySquareButton.SetBinding(TalroTor.IsLoadingProperty, nameof(SquareButtonItemViewModel.IsLoading));
				primarySquareButton.SetBinding(TalroTor.CommandProperty, nameof(SquareButtonItemViewModel.OnClickedCommand));
				return primarySquareButton;
			});
		}
	}
}
