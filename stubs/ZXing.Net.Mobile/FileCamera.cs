// Stands in for the phone camera that ZXing.Net.Mobile scans from (package not served): a frame is the image
// file the host names in ImageFile, decoded with the served ZXing.Net.
using System.IO;
using SkiaSharp;

namespace ZXing.Mobile
{
    public static class FileCamera
    {
        /// <summary>The image the camera sees; null or a missing file is a camera that sees no code.</summary>
        public static string ImageFile { get; set; }

        /// <summary>Decodes the code in the current frame, or returns null when it holds none.</summary>
        public static Result Scan(MobileBarcodeScanningOptions options)
        {
            var path = ImageFile;
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;

            using var decoded = SKBitmap.Decode(path);
            if (decoded == null)
                return null;
            using var bitmap = decoded.Copy(SKColorType.Bgra8888);
            var source = new RGBLuminanceSource(bitmap.Bytes, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
            var reader = new BarcodeReaderGeneric { AutoRotate = options?.AutoRotate ?? false };
            reader.Options.TryHarder = true;
            return reader.Decode(source);
        }
    }
}
