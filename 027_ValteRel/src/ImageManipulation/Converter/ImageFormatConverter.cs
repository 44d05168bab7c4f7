using System.IO;
using System.Runtime.InteropServices;
using Accord.Imaging;
using SkiaSharp;

namespace ValteRel.ImageManipulation.Converter;

public static class ImageFormatConverter
{
    /// <summary>
    /// Writes three bytes per pixel in R, G, B order and drops alpha.
    /// </summary>
    public static byte[] ToRgb(this SKBitmap bitmap)
    {
        var pixels = bitmap.Pixels;

        using var memoryStream = new MemoryStream();
        foreach (var pixel in pixels)
        {
            memoryStream.WriteByte(pixel.Red);
            memoryStream.WriteByte(pixel.Green);
            memoryStream.WriteByte(pixel.Blue);
        }

        return memoryStream.ToArray();
    }

    /// <summary>
    /// Paints classifier output as an overlay: a value of at least 0.5 (covered) takes the
    /// foreground colour, any other the background colour. Bytes follow the platform colour type,
    /// as the bitmap they are installed into.
    /// </summary>
    public static byte[] ToRgbA(this float[] values, int bytesPerPixel)
    {
        var result = new byte[values.Length * bytesPerPixel];
        var isBgra = SKImageInfo.PlatformColorType == SKColorType.Bgra8888;
        for (var i = 0; i < values.Length; i++)
        {
            var color = values[i] >= 0.5F ? GlobalConstants.FOREGROUND_COLOR_DEFAULT : GlobalConstants.BACKGROUND_COLOR_DEFAULT;
            var position = i * bytesPerPixel;
            result[position] = isBgra ? color.Blue : color.Red;
            result[position + 1] = color.Green;
            result[position + 2] = isBgra ? color.Red : color.Blue;
            result[position + 3] = color.Alpha;
        }

        return result;
    }

    /// <summary>
    /// Copies a grayscale (8 bpp) image into an RGBA bitmap, the gray value in each colour channel.
    /// </summary>
    public static SKBitmap ToSkBitmap(this UnmanagedImage image)
    {
        var bitmap = new SKBitmap(new SKImageInfo(image.Width, image.Height, SKColorType.Rgba8888, SKAlphaType.Unpremul));
        var row = new byte[image.Width];
        var rgba = new byte[image.Width * image.Height * 4];
        for (var y = 0; y < image.Height; y++)
        {
            Marshal.Copy(image.ImageData + y * image.Stride, row, 0, image.Width);
            for (var x = 0; x < image.Width; x++)
            {
                var position = (y * image.Width + x) * 4;
                rgba[position] = rgba[position + 1] = rgba[position + 2] = row[x];
                rgba[position + 3] = 255;
            }
        }

        Marshal.Copy(rgba, 0, bitmap.GetPixels(), rgba.Length);
        return bitmap;
    }
}
