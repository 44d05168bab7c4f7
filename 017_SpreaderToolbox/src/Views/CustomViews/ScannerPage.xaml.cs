/*
 * Scanner page that hands auto-rotating scan options and an InnerQrView overlay to the ZXing base
 * page, then passes each scan result to the bound view model's command.
 */
using SpreaderToolbox.ViewModels.CustomViewsViewModel;
using SpreaderToolbox.Views.CustomViews.QRViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace SpreaderToolbox.Views.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScannerPage : ZXingScannerPage
    {
        public ScannerPage() : base(new MobileBarcodeScanningOptions() {AutoRotate = true},new InnerQrView())
        {
            InitializeComponent();
        }

        private void ScannerPage_OnOnScanResult(Result result)
        {
            // Results are dropped while BindingContext is unset or is not a ScannerPageViewModel.
            if (this.BindingContext is ScannerPageViewModel vm)
                vm.resultCommand.Execute(result);
        }
    }
}
