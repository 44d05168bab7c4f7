/*
 * Defines an attached boolean IsLoading property for buttons, defaulting to false, with static
 * helpers that read and write it on a given button.
 */
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.Attached
{
	public static class ButtonExtensions
	{
		public static readonly BindableProperty IsLoadingProperty =
			BindableProperty.CreateAttached("IsLoading", typeof(bool), typeof(Button), false);
		
		public static bool GetIsLoading(Button button) =>
			(bool)button.GetValue(IsLoadingProperty);

		public static void SetIsLoading(Button button, bool value) =>
			button.SetValue(IsLoadingProperty, value);
	}
}
