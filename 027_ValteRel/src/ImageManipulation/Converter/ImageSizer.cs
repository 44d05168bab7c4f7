/*
 * Prepares portrait frames for classification. CropAndRefill cuts a centred 1080×1920 region, and
 * ToRgbFullHdImage turns that region into packed RGB bytes, optionally keeping only every
 * factor-th row and column.
 */
using System.IO;
using SkiaSharp;
using ValteRel.Models;

namespace ValteRel.ImageManipulation.Converter;

public static class ImageSizer
{
    public static SKBitmap CropAndRefill(this SKBitmap bitmap)
    {
        var newBitmap = new SKBitmap(1080, 1920, false);
        // Centres the crop: a 1440×2560 source gives offsets 180 and 320. A side smaller than the
        // crop clamps its offset to 0.
        var offSetX = bitmap.Width / 2 - 1080 / 2;
        var offSetY = bitmap.Height / 2 - 1920 / 2;

        if (offSetX < 0)
        {
            offSetX = 0;
        }

        if (offSetY < 0)
        {
            offSetY = 0;
        }

        bitmap.ExtractSubset(newBitmap, new SKRectI(offSetX, offSetY, 1080 + offSetX, 1920 + offSetY));

        return newBitmap;
    }

    public static byte[] ToRgbFullHdImage(this SKBitmap bitmap, byte factor = 1)
    {
        // Size of the sampled grid. Factor 2 gives 960*540*3 = 1555200 bytes, and factor 0 throws
        // on the division.
        var converted = new byte[1920 / factor * (1080 / factor) * 3];
        var refilledBitmap = CropAndRefill(bitmap);

        var pixels = refilledBitmap.Pixels;

        using var memoryStream = new MemoryStream();

        foreach (var pixel in pixels)
        {
            memoryStream.WriteByte(pixel.Red);
            memoryStream.WriteByte(pixel.Green);
            memoryStream.WriteByte(pixel.Blue);
            memoryStream.WriteByte(pixel.Alpha);
        }

        var classifiedImageStorage = new ImageArrayPosition(1920, 1080);

        var rgba = memoryStream.ToArray();
        var position = 0;
        // Rows i run in the outer loop and columns j in the inner one, so the output stays
        // row-major. Alpha is read but not copied.
        for (var i = 0; i < 1920; i += factor)
        {
            for (var j = 0; j < 1080; j += factor)
            {
                var pos = classifiedImageStorage.GetPosition(j, i, 4);
                converted[position] = rgba[pos];
                converted[position + 1] = rgba[pos + 1];
                converted[position + 2] = rgba[pos + 2];
                position += 3;
            }
        }

        refilledBitmap.Dispose();

        return converted;
    }
}
