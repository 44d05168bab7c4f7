/*
 * Builds list cells that each hold a margin-padded rectangular button whose text, icon, layout,
 * state and command come from bindings.
 */
using Selviria.IoM.UIFramework.ViewModels.Buttons;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
	[XamlFilePath("Views/Resources/ButtonTemplates.xaml")]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ButtonTemplates : ResourceDictionary
	{
		public ButtonTemplates() => InitializeComponent();

		private static object LoadButtonItemTemplate()
		{
			var button = new PrimaryRectButton();
			var cell = new ViewCell();

			// The button inherits this cell's binding context, so the paths below resolve against
			// each item; nameof only supplies the property-name strings.
			cell.SetBinding(BindableObject.BindingContextProperty, ".");

			button.Margin = new Thickness(16d, 8d);
			button.SetBinding(TalroTor.TextProperty, nameof(ButtonItemViewModel.Text));
			button.SetBinding(TalroTor.ImageSourceProperty, nameof(ButtonItemViewModel.Icon));
			button.SetBinding(TalroTor.ContentLayoutProperty, nameof(ButtonItemViewModel.ContentLayout));
			button.SetBinding(TalroTor.IsEnabledProperty, nameof(ButtonItemViewModel.IsEnabled));
			button.SetBinding(TalroTor.IsLoadingProperty, nameof(ButtonItemViewModel.IsLoading));
			// A tap runs whatever command the item exposes as OnClickedCommand.
			button.SetBinding(TalroTor.CommandProperty, nameof(ButtonItemViewModel.OnClickedCommand));

			cell.View = button;
			return cell;
		}
	}
}
