/*
 * Carries the incoming image with its stated size and bytes per pixel. OnnxRunner passes RgbData
 * to SKBitmap.Decode, so it is read as encoded image data.
 */
namespace ValteRel.Models {
    public sealed class ImagePayload {
        public ImagePayload(byte[] data, int width, int height, int bytesPPixel) {
            RgbData = data;
            Width = width;
            Height = height;
            BytesPerPixel = bytesPPixel;
        }

        public byte[] RgbData { get;  }
        
        public int Width { get; }
        
        public int Height { get; }
        
        public int BytesPerPixel { get; }
    }
}
