/*
 * Code-behind for a second Xamarin.Forms page, also defined wholly by its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using SpreaderToolbox.Core.Services;

namespace SpreaderToolbox.Views.DiaryFolder.CalibrationtradingtestFolder
{
    public partial class CalibrationTradingTestPage : ContentPage
    {
        public CalibrationTradingTestPage()
        {
            // Creates the controls declared in the paired XAML.
            InitializeComponent();
        }
    }
}
