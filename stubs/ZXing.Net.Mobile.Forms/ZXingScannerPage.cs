// Stands in for ZXing.Net.Mobile.Forms.ZXingScannerPage (package not served): while the page is shown and
// IsScanning is on, it reads a frame from the file camera (ZXing.Mobile.FileCamera) off the main thread, as
// a phone's camera would, and raises OnScanResult with the decoded code. IsAnalyzing is kept as bound; the
// callers switch results on and off with IsScanning. The custom overlay is the page's content.
using System.Threading.Tasks;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerPage : ContentPage
    {
        public static readonly BindableProperty IsScanningProperty =
            BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerPage), false,
                propertyChanged: (bindable, _, _) => ((ZXingScannerPage)bindable).ScanIfOn());

        public static readonly BindableProperty IsAnalyzingProperty =
            BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerPage), true);

        readonly MobileBarcodeScanningOptions options;
        bool shown;

        public ZXingScannerPage(MobileBarcodeScanningOptions options = null, View customOverlay = null)
        {
            this.options = options ?? new MobileBarcodeScanningOptions();
            if (customOverlay != null)
                Content = customOverlay;
        }

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        public bool IsAnalyzing
        {
            get => (bool)GetValue(IsAnalyzingProperty);
            set => SetValue(IsAnalyzingProperty, value);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            shown = true;
            ScanIfOn();
        }

        protected override void OnDisappearing()
        {
            shown = false;
            base.OnDisappearing();
        }

        void ScanIfOn()
        {
            if (!shown || !IsScanning)
                return;
            Task.Run(() =>
            {
                var result = FileCamera.Scan(options);
                // A frame with no code raises nothing; so does one read after scanning was switched off.
                if (result != null && shown && IsScanning)
                    OnScanResult?.Invoke(result);
            });
        }
    }
}
