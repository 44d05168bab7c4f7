/*
 * A ListView whose XAML is compiled at build time, tagged through ViewProvider with
 * TerminalTypeBottomSheetViewModel.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SpreaderToolbox.ViewModels.OptimizationFolder.CalibrationAidFolder.BottomSheets;

using Selviria.IoM.UIFramework.Attributes;


namespace SpreaderToolbox.Views.OptimizationFolder.CalibrationAidFolder.BottomSheets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [ViewProvider(typeof(TerminalTypeBottomSheetViewModel))]
    public partial class TerminalTypeBottomSheet : ListView
    {
        public TerminalTypeBottomSheet()
        {
            // Builds the elements declared in the XAML; without this call the list has none of its
            // markup-defined content.
            InitializeComponent ();
        }
    }
}
