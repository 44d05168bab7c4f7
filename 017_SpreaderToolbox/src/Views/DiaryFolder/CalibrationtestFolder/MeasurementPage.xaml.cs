/*
 * Code-behind for a Xamarin.Forms page with no logic beyond loading its compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.DiaryFolder.CalibrationtestFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeasurementPage : ContentPage
    {
        public MeasurementPage()
        {
            // Must run first; fields for XAML-named elements stay null until it does.
            InitializeComponent();
        }
    }
}
