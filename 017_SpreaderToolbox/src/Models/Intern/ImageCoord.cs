/*
 * Maps points of a picture onto a screen area where the picture is scaled to fit whole, with its
 * aspect ratio kept and centred along the axis that has room to spare.
 */
namespace SpreaderToolbox.Models.Intern
{
    public class ImageCoord
    {
        private readonly double _factor;
        private readonly double _offsetX;
        private readonly double _offsetY;

        public ImageCoord(double screenWidth, double screenHeight, int pictureWidth, int pictureHeight)
        {
            var pictureRatio = (double)pictureHeight / pictureWidth;

            var factor1 = screenHeight / pictureHeight;
            var factor2 = screenWidth / pictureWidth;

            // The smaller scale factor is chosen so the picture fits both ways. For example, a
            // 1000x500 screen and a 200x200 picture give factors 2.5 and 5, so the factor is 2.5
            // and offsetX is (1000 - 500)/2 = 250, which maps (200,200) to (750,500).
            if (factor1 < factor2)
            {
                _factor = factor1;

                _offsetX = (screenWidth - screenHeight / pictureRatio) / 2;
                _offsetY = 0;
            }
            else
            {
                _factor = factor2;

                _offsetX = 0;
                _offsetY = (screenHeight - screenWidth * pictureRatio) / 2;
            }
        }

        public double Factor()
        {
            return _factor;
        }

        public Xamarin.Forms.Point ToScreenCoord(Xamarin.Forms.Point pictureCoord)
        {
            return new Xamarin.Forms.Point(pictureCoord.X * _factor + _offsetX, pictureCoord.Y * _factor + _offsetY);
        }
    }
}
