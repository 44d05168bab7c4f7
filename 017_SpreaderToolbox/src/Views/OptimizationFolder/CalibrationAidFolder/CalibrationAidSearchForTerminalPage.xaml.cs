using SpreaderToolbox.Views.CustomViews;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.OptimizationFolder.CalibrationAidFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalibrationAidSearchForTerminalPage : BaseContentPage
    {
        public CalibrationAidSearchForTerminalPage()
        {
            // Loads the compiled XAML, whose bindings are typed against
            // CalibrationAidSearchForTerminalPageViewModel.
            InitializeComponent();
        }
    }
}
