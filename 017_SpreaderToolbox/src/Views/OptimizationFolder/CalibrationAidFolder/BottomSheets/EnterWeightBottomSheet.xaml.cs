/*
 * Code-behind for a compiled-XAML StackLayout whose ViewProvider attribute names
 * EnterWeightBottomSheetViewModel.
 */
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.OptimizationFolder.CalibrationAidFolder.BottomSheets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Selviria.IoM.UIFramework.Attributes.ViewProvider(typeof(SpreaderToolbox.ViewModels.OptimizationFolder.CalibrationAidFolder.BottomSheets.EnterWeightBottomSheetViewModel))]
    public partial class EnterWeightBottomSheet : global::Xamarin.Forms.StackLayout
    {
        public EnterWeightBottomSheet ()
        {
            // Builds the XAML-declared children, so named elements are usable only after this
            // call.
            InitializeComponent ();
        }
    }
}
