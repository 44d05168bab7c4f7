/*
 * Code-behind for a XAML-compiled page deriving from BaseContentPage, whose constructor just loads
 * the layout declared in markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Prism.Navigation;

using SpreaderToolbox.ViewModels;
using SpreaderToolbox.ViewModels.OptimizationFolder.CalibrationAidFolder;

using Plugin.LatestVersion;

namespace SpreaderToolbox.Views.OptimizationFolder.CalibrationAidFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalibrationAidTimerPage : BaseContentPage
    {
        public CalibrationAidTimerPage()
        {
            // Builds the XAML-declared controls; named element fields stay null until this runs.
            InitializeComponent();
        }
    }
}
