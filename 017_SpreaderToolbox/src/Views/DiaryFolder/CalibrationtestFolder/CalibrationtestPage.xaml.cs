/*
 * Code-behind for a Xamarin.Forms page whose entire layout comes from its paired XAML; it adds no
 * logic of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using SpreaderToolbox.Core.Services;

namespace SpreaderToolbox.Views.DiaryFolder.CalibrationtestFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalibrationTestPage : ContentPage
    {
        public CalibrationTestPage()
        {
            // Builds the controls declared in the XAML; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
