/*
 * Maps pixel coordinates to byte offsets in a row-major buffer with four bytes per pixel, and
 * counts the pixels in such a buffer.
 */
namespace SpreaderToolbox.Models.Intern.EasyCheckModels
{
    public class ImageArrayPosition
    {
        private int height { get; }
        private int width { get; }

        public ImageArrayPosition(int h, int w)
        {
            height = h;
            width = w;
        }

        public int GetUnitInArray(byte[] arrayBytes)
        {
            return arrayBytes.Length / 4;
        }
        public int GetPosition(int x, int y)
        {
            return ((width * y) + x) * 4;
        }
    }
}
