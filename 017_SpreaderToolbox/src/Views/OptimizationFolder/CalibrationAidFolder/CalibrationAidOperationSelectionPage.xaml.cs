/*
 * Code-behind for a XAML page compiled at build time; it adds no logic beyond loading its markup.
 */
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.OptimizationFolder.CalibrationAidFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalibrationAidOperationSelectionPage : BaseContentPage
    {
        public CalibrationAidOperationSelectionPage()
        {
            // Builds the controls declared in the XAML; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
