// Stands in for the phone's camera preview (a platform renderer on a phone): the shutter takes the image
// file the host names for the camera (ZXing.Mobile.FileCamera.ImageFile) and hands it on as RGB pixels.
using System;
using System.IO;
using SkiaSharp;
using ValteRel.Models;
using Xamarin.Forms;
using ZXing.Mobile;

namespace SpreaderToolbox.Models.UI
{
    public class CameraView : ContentView
    {
        public event EventHandler<ImagePayload> Photo;
        public event EventHandler<bool> AvailabilityChange;
        public event EventHandler<bool> Loading;
        public event EventHandler<bool> Busy;

        private bool open;

        public void NotifyOpenCamera(bool open)
        {
            this.open = open;
            Loading?.Invoke(this, false);
            AvailabilityChange?.Invoke(this, open && File.Exists(FileCamera.ImageFile ?? ""));
        }

        public void NotifyFlash(bool on) { }

        public void NotifyShutter()
        {
            if (!open || !File.Exists(FileCamera.ImageFile ?? ""))
                return;
            Busy?.Invoke(this, true);
            using (var decoded = SKBitmap.Decode(FileCamera.ImageFile))
            using (var bitmap = decoded.Copy(SKColorType.Rgba8888))
            {
                var rgb = new byte[bitmap.Width * bitmap.Height * 3];
                var rgba = bitmap.Bytes;
                for (int i = 0, j = 0; j < rgb.Length; i += 4, j += 3)
                {
                    rgb[j] = rgba[i];
                    rgb[j + 1] = rgba[i + 1];
                    rgb[j + 2] = rgba[i + 2];
                }
                Busy?.Invoke(this, false);
                Photo?.Invoke(this, new ImagePayload(rgb, bitmap.Width, bitmap.Height, 3));
            }
        }
    }
}
