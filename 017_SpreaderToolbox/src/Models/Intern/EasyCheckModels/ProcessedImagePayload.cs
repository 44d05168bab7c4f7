/*
 * Holds the read-only result of image processing: pixel bytes with width, height and bytes per
 * pixel, plus a coverage value and a validity flag, all set once in the constructor.
 */
using Xamarin.Forms;

namespace SpreaderToolbox.Models.Intern.EasyCheckModels
{
    public class ProcessedImagePayload
    {
        public ProcessedImagePayload(byte[] data, int width, int height, int bytesPerPixl, double rCoverage, bool valid)
        {
            this.data = data;
            this.width = width;
            this.height = height;
            this.bytesPerPixel = bytesPerPixl;
            this.rCoverage = rCoverage;
            this.valid = valid;
        }

        public byte[] data { get; }
        public int width { get; }
        public int height { get; }
        public int bytesPerPixel { get; }
        public double rCoverage { get; }
        public bool valid { get; }

    }
}
