/*
 * Converts x,y into a byte offset in a row-major pixel buffer as (width·y + x)·bytesPerPixel;
 * width 100 and (3,2) give 812.
 */
namespace ValteRel.Models {
    public readonly struct ImageArrayPosition {
        private const byte DEFAULT_BYTES_PER_PIXEL = 4;

        public ImageArrayPosition(int height, int width) {
            this.height = height;
            this.width = width;
        }

        private readonly int height;
        private readonly int width;

        public int GetPosition(int x, int y, byte bytesPerPixel = DEFAULT_BYTES_PER_PIXEL) {
            return (width * y + x) * bytesPerPixel;
        }
    }
}
