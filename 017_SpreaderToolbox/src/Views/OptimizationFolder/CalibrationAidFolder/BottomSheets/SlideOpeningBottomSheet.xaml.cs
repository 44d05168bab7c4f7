/*
 * Code-behind for a XAML-defined bottom-sheet StackLayout, tagged with its view model type through
 * ViewProviderAttribute and compiled ahead of time.
 */
namespace SpreaderToolbox.Views.OptimizationFolder.CalibrationAidFolder.BottomSheets;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
[global::Selviria.IoM.UIFramework.Attributes.ViewProviderAttribute(typeof(global::SpreaderToolbox.ViewModels.OptimizationFolder.CalibrationAidFolder.BottomSheets.SlideOpeningBottomSheetViewModel))]
public partial class SlideOpeningBottomSheet : global::Xamarin.Forms.StackLayout {
    
    public SlideOpeningBottomSheet() {
        // Builds the children declared in the paired XAML; without this call the layout stays
        // empty.
        this.InitializeComponent();
    }
}
