/*
 * Code-behind for a XAML-compiled StackLayout, linked to SideshiftOpeningBottomSheetViewModel by
 * the ViewProvider attribute, that only loads its markup.
 */
using Selviria.IoM.UIFramework.Attributes;
using SpreaderToolbox.ViewModels.OptimizationFolder.CalibrationAidFolder.BottomSheets;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#nullable enable

namespace SpreaderToolbox.Views.OptimizationFolder.CalibrationAidFolder.BottomSheets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [ViewProvider(typeof(SideshiftOpeningBottomSheetViewModel))]
    public partial class SideshiftOpeningBottomSheet : StackLayout
    {
        public SideshiftOpeningBottomSheet()
        {
            // Builds the children declared in the paired XAML; without this call the layout stays
            // empty.
            InitializeComponent();
        }
    }
}
