/*
 * Code-behind for a XAML page whose layout comes entirely from compiled markup.
 */
using SpreaderToolbox.ViewModels.OptimizationFolder.CalibrationAidFolder;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.OptimizationFolder.CalibrationAidFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalibrationAidResultPage : BaseContentPage
    {
        public CalibrationAidResultPage()
        {
            // Loads the compiled XAML; controls declared there exist only after this call.
            InitializeComponent();
        }
    }
}
