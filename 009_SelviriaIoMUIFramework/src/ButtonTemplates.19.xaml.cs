/*
 * Builds a data template whose factory creates a tertiary square button with a 16/8 margin. It
 * binds the button's text, icon, layout, enabled, loading and command properties to the same-named
 * members of the button's BindingContext.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Selviria.IoM.UIFramework.ViewModels.Buttons;
using Selviria.IoM.AppFramework.Core;
using SkiaSharp;
using Svg.Skia;

namespace Selviria.IoM.UIFramework
{
    [XamlFilePath("Views/Resources/ButtonTemplates.xaml")]
    public partial class ButtonTemplates : global::Xamarin.Forms.ResourceDictionary
    {
        private static DataTemplate CreateTertiarySquareButtonTemplate()
        {
            // The factory lambda runs once per templated item, so each item gets its own button
            // and bindings.
            return new DataTemplate(() =>
            {
                // Thickness(16d, 8d) gives 16 horizontally and 8 vertically.
                var button = new TertiarySquareButton
                {
                    Margin = new Thickness(16d, 8d)
                };
                // nameof keeps each binding path matching the view model property if that property
                // is renamed.
                button.SetBinding(TalroTor.TextProperty, new Binding(nameof(SquareButtonItemViewModel.Text)));
                button.SetBinding(TalroTor.ImageSourceProperty, new Binding(nameof(SquareButtonItemViewModel.Icon)));
                button.SetBinding(TalroTor.ContentLayoutProperty, new Binding(nameof(SquareButtonItemViewModel.ContentLayout)));
                button.SetBinding(TalroTor.IsEnabledProperty, new Binding(nameof(SquareButtonItemViewModel.IsEnabled)));
                button.SetBinding(TalroTor.IsLoadingProperty, new Binding(nameof(SquareButtonItemViewModel.IsLoading)));
                button.SetBinding(TalroTor.CommandProperty, new Binding(nameof(SquareButtonItemViewModel.OnClickedCommand)));
                return button;
            });
        }
    }
}
