/*
 * Holds the raw pixel bytes of an image together with its width, height and bytes per pixel, all
 * fixed at construction.
 */
namespace SpreaderToolbox.Models.Intern.EasyCheckModels
{
    public class ImagePayload
    {
        public byte[] rgbData { get; }
        public int width { get; }
        public int height { get; }
        public int bytesPerPixel { get; }

        public ImagePayload(byte[] data, int w, int h, int bytesPPixel)
        {
            rgbData = data;
            width = w;
            height = h;
            bytesPerPixel = bytesPPixel;
        }
    }
}
