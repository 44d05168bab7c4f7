/*
 * StackLayout code-behind whose XAML is compiled at build time, tagged by ViewProvider with
 * QrBottomSheetViewModel.
 */
using Selviria.IoM.UIFramework.Attributes;
using SpreaderToolbox.QR.ViewModels.BottomSheets;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.QR.Views.BottomSheets
{
    [ViewProvider(typeof(QrBottomSheetViewModel))]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QrBottomSheetView : StackLayout
    {
        public QrBottomSheetView()
        {
            // Builds the children declared in the XAML; without this call the layout stays empty.
            InitializeComponent();
        }
    }
}
