/*
 * Code-behind for a build-compiled XAML page, whose constructor only loads the markup.
 */
using Prism.Navigation;
using SpreaderToolbox.ViewModels.OptimizationFolder.CalibrationAidFolder;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.OptimizationFolder.CalibrationAidFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalibrationAidTimerSuccessPage : BaseContentPage
    {
       public CalibrationAidTimerSuccessPage()
        {
            // Builds the controls declared in the paired XAML; nothing in them exists until this
            // runs.
            InitializeComponent();
        }
    }
}
