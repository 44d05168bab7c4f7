// Stands in for Accord.Imaging.ComplexImage and Accord.Imaging.ComplexFilters.IComplexFilter (Accord.Imaging
// package not served): a grayscale image as complex numbers, with its centred 2-D Fourier transform.
using System;
using System.Drawing.Imaging;
using System.Numerics;

namespace Accord.Imaging.ComplexFilters
{
    public interface IComplexFilter
    {
        void Apply(ComplexImage complexImage);
    }
}

namespace Accord.Imaging
{
    public class ComplexImage
    {
        ComplexImage(int width, int height)
        {
            Width = width;
            Height = height;
            Data = new Complex[height, width];
        }

        public int Width { get; }

        public int Height { get; }

        /// <summary>The values, indexed [y, x].</summary>
        public Complex[,] Data { get; }

        public bool FourierTransformed { get; private set; }

        /// <summary>From an 8 bpp grayscale image whose sides are powers of two; values scaled to 0..1.</summary>
        public static ComplexImage FromBitmap(UnmanagedImage image)
        {
            if (image.PixelFormat != PixelFormat.Format8bppIndexed)
                throw new UnsupportedImageFormatException("The source image must be 8 bpp grayscale.");
            if (!BitOperations.IsPow2(image.Width) || !BitOperations.IsPow2(image.Height))
                throw new InvalidImagePropertiesException("Image width and height must be powers of two.");

            var result = new ComplexImage(image.Width, image.Height);
            for (int y = 0; y < image.Height; y++)
            {
                var row = image.Row(y);
                for (int x = 0; x < image.Width; x++)
                    result.Data[y, x] = new Complex(row[x] / 255.0, 0);
            }
            return result;
        }

        /// <summary>Transforms to the frequency domain, with frequency zero moved to the centre.</summary>
        public void ForwardFourierTransform()
        {
            if (FourierTransformed)
                return;
            Centre();
            Transform2D(forward: true);
            FourierTransformed = true;
        }

        public void BackwardFourierTransform()
        {
            if (!FourierTransformed)
                return;
            Transform2D(forward: false);
            Centre();
            FourierTransformed = false;
        }

        /// <summary>Spatial data as its real part, frequency data as its log magnitude, both scaled to bytes.</summary>
        public UnmanagedImage ToBitmap()
        {
            var image = UnmanagedImage.Create(Width, Height, PixelFormat.Format8bppIndexed);
            double max = 0;
            if (FourierTransformed)
                foreach (var value in Data)
                    max = System.Math.Max(max, System.Math.Log(1 + value.Magnitude));
            for (int y = 0; y < Height; y++)
            {
                var row = image.Row(y);
                for (int x = 0; x < Width; x++)
                {
                    var v = FourierTransformed
                        ? (max > 0 ? System.Math.Log(1 + Data[y, x].Magnitude) / max : 0)
                        : Data[y, x].Real;
                    row[x] = (byte)System.Math.Clamp(System.Math.Round(v * 255), 0, 255);
                }
            }
            return image;
        }

        // Multiplying by (-1)^(x+y) shifts the spectrum by half its size on both axes.
        void Centre()
        {
            for (int y = 0; y < Height; y++)
                for (int x = 0; x < Width; x++)
                    if (((x + y) & 1) != 0)
                        Data[y, x] = -Data[y, x];
        }

        void Transform2D(bool forward)
        {
            var row = new Complex[Width];
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++) row[x] = Data[y, x];
                FFT(row, forward);
                for (int x = 0; x < Width; x++) Data[y, x] = row[x];
            }
            var column = new Complex[Height];
            for (int x = 0; x < Width; x++)
            {
                for (int y = 0; y < Height; y++) column[y] = Data[y, x];
                FFT(column, forward);
                for (int y = 0; y < Height; y++) Data[y, x] = column[y];
            }
        }

        // Iterative radix-2 FFT; the backward transform divides by the length.
        static void FFT(Complex[] data, bool forward)
        {
            int n = data.Length;
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1)
                    j ^= bit;
                j ^= bit;
                if (i < j)
                    (data[i], data[j]) = (data[j], data[i]);
            }
            for (int length = 2; length <= n; length <<= 1)
            {
                var angle = (forward ? -2 : 2) * System.Math.PI / length;
                var step = new Complex(System.Math.Cos(angle), System.Math.Sin(angle));
                for (int i = 0; i < n; i += length)
                {
                    var w = Complex.One;
                    for (int k = 0; k < length / 2; k++)
                    {
                        var even = data[i + k];
                        var odd = data[i + k + length / 2] * w;
                        data[i + k] = even + odd;
                        data[i + k + length / 2] = even - odd;
                        w *= step;
                    }
                }
            }
            if (!forward)
                for (int i = 0; i < n; i++)
                    data[i] /= n;
        }
    }

    public class InvalidImagePropertiesException : ArgumentException
    {
        public InvalidImagePropertiesException(string message) : base(message)
        {
        }
    }
}
