/*
 * Builds a data template that renders each CircleButtonItemViewModel as a SecondaryCircleButton
 * with matching property bindings.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Svg.Skia;
using SkiaSharp;
using Selviria.IoM.UIFramework.ViewModels.Buttons;

namespace Selviria.IoM.UIFramework
{
    public partial class ButtonTemplates:ResourceDictionary
    {
		private static DataTemplate CreateCircleButtonItemTemplate()
		{
			// The factory runs once per realized item, so each item gets its own button, bound
			// against that item's binding context.
			return new DataTemplate(() =>
			{
				var button = new SecondaryCircleButton
				{
					Margin = new Thickness(16d, 8d)
				};
				button.SetBinding(TalroTor.TextProperty, nameof(CircleButtonItemViewModel.Text));
				button.SetBinding(TalroTor.ImageSourceProperty, nameof(CircleButtonItemViewModel.Icon));
				button.SetBinding(TalroTor.ContentLayoutProperty, nameof(CircleButtonItemViewModel.ContentLayout));
				button.SetBinding(TalroTor.IsEnabledProperty, nameof(CircleButtonItemViewModel.IsEnabled));
				button.SetBinding(TalroTor.IsLoadingProperty, nameof(CircleButtonItemViewModel.IsLoading));
				// Explicit one-way mode sends the view model's command to the button and never
				// writes it back.
				button.SetBinding(TalroTor.CommandProperty, new Binding(nameof(CircleButtonItemViewModel.OnClickedCommand), BindingMode.OneWay));
				return button;
			});
		}
    }
}
