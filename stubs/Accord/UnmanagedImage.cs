// Stands in for Accord.Imaging.UnmanagedImage (Accord.Imaging package not served): an image in a block of
// unmanaged memory, one byte a pixel (Format8bppIndexed, grayscale) or three (Format24bppRgb, stored B, G, R).
using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Accord.Imaging
{
    public class UnmanagedImage : IDisposable
    {
        bool ownsMemory;

        public UnmanagedImage(IntPtr imageData, int width, int height, int stride, PixelFormat pixelFormat)
        {
            ImageData = imageData;
            Width = width;
            Height = height;
            Stride = stride;
            PixelFormat = pixelFormat;
        }

        public IntPtr ImageData { get; private set; }

        public int Width { get; }

        public int Height { get; }

        public int Stride { get; }

        public PixelFormat PixelFormat { get; }

        /// <summary>
        /// Any other format is read as one byte a pixel here; Accord uses the format's real pixel
        /// size.
        /// </summary>
        internal int BytesPerPixel => PixelFormat == PixelFormat.Format24bppRgb ? 3 : 1;

        public static unsafe UnmanagedImage Create(int width, int height, PixelFormat pixelFormat)
        {
            // Only 8 bpp and 24 bpp are accepted here; Accord's Create also accepts others such as
            // 32 bpp ARGB.
            if (pixelFormat != PixelFormat.Format8bppIndexed && pixelFormat != PixelFormat.Format24bppRgb)
                throw new UnsupportedImageFormatException("Only 8 bpp grayscale and 24 bpp RGB images are supported.");
            if (width <= 0 || height <= 0)
                throw new ArgumentException("Width and height must be positive.");

            var bytesPerPixel = pixelFormat == PixelFormat.Format24bppRgb ? 3 : 1;
            // Rows are padded to a multiple of four bytes.
            var stride = (width * bytesPerPixel + 3) & ~3;
            var memory = Marshal.AllocHGlobal(stride * height);
            new Span<byte>(memory.ToPointer(), stride * height).Clear();
            return new UnmanagedImage(memory, width, height, stride, pixelFormat) { ownsMemory = true };
        }

        internal unsafe Span<byte> Row(int y) => new((byte*)ImageData + (long)y * Stride, Width * BytesPerPixel);

        public void SetPixel(int x, int y, byte value)
        {
            CheckBounds(x, y);
            var row = Row(y);
            for (int c = 0; c < BytesPerPixel; c++)
                row[x * BytesPerPixel + c] = value;
        }

        internal UnmanagedImage Clone()
        {
            var clone = Create(Width, Height, PixelFormat);
            for (int y = 0; y < Height; y++)
                Row(y).CopyTo(clone.Row(y));
            return clone;
        }

        public void Dispose()
        {
            if (ownsMemory && ImageData != IntPtr.Zero)
                Marshal.FreeHGlobal(ImageData);
            ImageData = IntPtr.Zero;
            ownsMemory = false;
            GC.SuppressFinalize(this);
        }

        ~UnmanagedImage() => Dispose();

        void CheckBounds(int x, int y)
        {
            if (x < 0 || y < 0 || x >= Width || y >= Height)
                throw new ArgumentOutOfRangeException(nameof(x), $"Pixel ({x}, {y}) is outside the {Width}x{Height} image.");
        }
    }

    public class UnsupportedImageFormatException : ArgumentException
    {
        public UnsupportedImageFormatException(string message) : base(message)
        {
        }
    }
}
