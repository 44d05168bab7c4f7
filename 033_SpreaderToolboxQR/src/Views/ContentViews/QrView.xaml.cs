using SpreaderToolbox.QR.ViewModels.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.QR.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QrView : StackLayout
    {
        public QrView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            // Any binding context other than a ScannerPageViewModel, including null, clears the navigation bar's binding context.
            NavigationBar.BindingContext = (BindingContext as ScannerPageViewModel)
                ?.NavigationBarViewModel;
            base.OnBindingContextChanged();
        }
    }
}
