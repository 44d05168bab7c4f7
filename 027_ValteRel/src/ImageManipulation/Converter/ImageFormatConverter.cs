using System.IO;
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
}
