/*
 * A QR scanner page built on the ZXing.Net.Mobile Forms scanner page, which passes each scan
 * result to its view model's result command.
 */
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models.Features;
using SpreaderToolbox.QR.ViewModels.Pages;
using SpreaderToolbox.QR.Views.ContentViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Mobile;

namespace SpreaderToolbox.QR.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Feature(FeatureType.QRCode)]
    public partial class ScannerPage : ZXing.Net.Mobile.Forms.ZXingScannerPage
    {
        /// <summary>
        /// The base constructor gets scanning options with auto-rotation on and a QrView as its
        /// custom overlay.
        /// </summary>
        public ScannerPage() : base(new MobileBarcodeScanningOptions()
        {
            AutoRotate = true
        }, new QrView())
        {
            InitializeComponent();
        }

        /// <summary>
        /// If the binding context is not a ScannerPageViewModel, the result is dropped.
        /// </summary>
        private void ScannerPage_OnOnScanResult(Result result)
        {
            (this.BindingContext as ScannerPageViewModel)?.ResultCommand.Execute(result);
        }
    }
}
