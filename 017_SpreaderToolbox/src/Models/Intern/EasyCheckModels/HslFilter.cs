/*
 * Represents a colour as hue in degrees with saturation and luminance as fractions, and converts
 * RGB components in the 0 to 255 range into that form.
 */
using System.Linq;

namespace SpreaderToolbox.Models.Intern.EasyCheckModels
{
    public class HslFilter
    {
        private double localh;

        public double H
        {
            get => localh;
            // Shifts an out-of-range hue by 360 once, so 0 is stored as 360 and 370 as 10.
            set
            {
                localh = value;
                if (value <= 0) localh = value + 360;
                if (value > 360) localh = value - 360;
            }
        }

        public double S { get; set; }
        public double L { get; set; }

        public HslFilter(double h, double s, double l)
        {
            H = h;
            S = s;
            L = l;
        }

        public static HslFilter RgbToHsl(double r, double g, double b)
        {
            r /= 255;
            g /= 255;
            b /= 255;

            var max = (new double[] { r, g, b }).Max();
            var min = (new double[] { r, g, b }).Min();

            //H is hue
            //S is saturation
            //L is luminace

            var h = (max + min) / 2;
            var s = (max + min) / 2;
            var l = (max + min) / 2;

            if (max == min)
            {
                h = s = 0; // achromatic
            }
            else
            {
                double d = max - min;
                // The denominator is twice the distance of the luminance from 0 or from 1,
                // whichever is nearer.
                s = l > 0.5 ? d / (2 - max - min) : d / (max + min);

                if (r == max)
                {
                    h = ((g - b) / d) + ((g < b) ? 6 : 0);
                }
                else if (g == max)
                {
                    h = (b - r) / d + 2;
                }
                else if (b == max)
                {
                    h = (r - g) / d + 4;
                }

                h /= 6;
            }

            // Pure red traces to max 1, min 0, luminance 0.5, saturation 1 and hue 0, which the H
            // setter stores as 360; greys also end at 360.
            return new HslFilter(h * 360, s, l);
        }
    }
}
