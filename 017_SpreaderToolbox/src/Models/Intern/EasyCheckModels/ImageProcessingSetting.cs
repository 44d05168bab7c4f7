/*
 * Holds hue bounds, a minimum luminance and a flash flag for image processing; the factory returns
 * hue 226 to 316, luminance 0.95 and no flash.
 */
namespace SpreaderToolbox.Models.Intern.EasyCheckModels
{

    public class ImageProcessingSetting
    {
        public double HueMin { get; set; }

        public double HueMax { get; set; }

        public double LuminanceMin { get; set; }

        public bool UseFlash { get; set; }

        public static ImageProcessingSetting DefaultImageProcessingSetting()
        {
            return new ImageProcessingSetting()
            {
                HueMax = 316,
                HueMin = 226,
                LuminanceMin = 0.95,
                UseFlash = false
            };
        }
    }
}
