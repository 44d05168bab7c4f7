/*
 * Filters a Fourier-transformed complex image in place. It first derives a magnitude ceiling from
 * a small block of coefficients near the spectrum centre. It then zeroes every coefficient that
 * lies farther from the centre than the range maximum, or whose magnitude is above that ceiling.
 */
using System;
using Accord;
using Accord.Imaging.ComplexFilters;
using System.Numerics;

namespace SpreaderToolbox.Models.Intern.EasyCheckModels
{
    public class EcFrequencyFilter : IComplexFilter
    {
        IntRange frequencyRange = new IntRange(0, 1024);
        public IntRange FrequencyRange { get { return frequencyRange; } set { frequencyRange = value; } }
        public EcFrequencyFilter() { }
        public EcFrequencyFilter(IntRange frequencyRange) => this.frequencyRange = frequencyRange;

        public void Apply(Accord.Imaging.ComplexImage complexImage)
        {
            if (!complexImage.FourierTransformed)
            {
                throw new ArgumentException("The source complex image should be Fourier transformed.");
            }

            int width = complexImage.Width;
            int height = complexImage.Height;

            int centerX = width >> 1;
            int centerY = height >> 1;

            int max = FrequencyRange.Max;

            Complex[,] data = complexImage.Data;
            double avg = 0;
            double profileMax;
            // Sums magnitudes over the 20 by 20 block lying 21 to 40 rows and columns before the
            // centre; for a 512-pixel side that is indices 216 to 235.
            for (int i = (height / 2) - 40; i < (height / 2) - 20; i++)
            {
                for (int c = (width / 2) - 40; c < (width / 2) - 20; c++)
                {
                    avg += data[i, c].Magnitude;
                }
                
            }
            // 400 is the block's sample count, so the ceiling is 1.2 times the block's mean
            // magnitude.
            profileMax = (avg / (400)) * 1.2;

            for (int y = 0; y < height; y++)
            {
                int dy = Math.Abs(y - centerY);

                for (int x = 0; x < width; x++)
                {
                    int dx = Math.Abs(x - centerX);

                    // Only FrequencyRange.Max is read here, and the truncated distance must exceed
                    // it; dx 700 and dy 800 give 1063, which is zeroed under the default maximum
                    // of 1024.
                    if ((int)Math.Sqrt( dx * dx + dy * dy ) > max) data[y, x] = Complex.Zero;
                    else if (data[y, x].Magnitude > profileMax) data[y, x] = Complex.Zero;
                }
            }
            
        }
    }
}
