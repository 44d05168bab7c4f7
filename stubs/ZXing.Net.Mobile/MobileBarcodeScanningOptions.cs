// Stands in for ZXing.Mobile.MobileBarcodeScanningOptions (ZXing.Net.Mobile package not served).
namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        /// <summary>Also look for codes in the frame turned by 90, 180 and 270 degrees.</summary>
        public bool? AutoRotate { get; set; }
    }
}
