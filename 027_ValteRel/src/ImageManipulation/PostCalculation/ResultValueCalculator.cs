/*
 * Turns one classified tile into white and black pixel counts and a stored overlay, and converts
 * counts into an amount. The tile's grid column and row are recovered from its index to decide
 * which padding to leave out. The overlay is saved under the same index. CalculatePartialAmount
 * scales the white share by 300 and by default applies a log correction.
 */
using System;
using System.Runtime.InteropServices;
using SkiaSharp;
using ValteRel.ImageManipulation.Converter;
using ValteRel.Models;

namespace ValteRel.ImageManipulation.PostCalculation;

public static class ResultValueCalculator
{
    private const double PARTIAL_MULTIPLIER = 300D;

    public static (int whitePixels, int blackPixels) CalculateValuePrediction(ClassificationResult classificationResult,
        CroppingValues croppingValues, ImageStorage imageStorage, int index)
    {
        var whitePixels = 0;
        var blackPixels = 0;
        var residualImageBmp = new SKBitmap();
        var i = 0;
        var j = 0;
        var k = 0;
        var l = 0;
        // Number of 256-pixel tiles covering the crop. A span of 600 gives 3 tiles and 768 - 600 =
        // 168 padding pixels, stored as residualWidth.
        var width = (byte)Math.Ceiling((croppingValues.RightBounding - croppingValues.LeftBounding) / (double)256);
        var height = (byte)Math.Ceiling((croppingValues.BottomBounding - croppingValues.TopBounding) / (double)256);
        var residualWidth = (short)(256 * width - (croppingValues.RightBounding - croppingValues.LeftBounding));
        var residualHeight = (short)(256 * height - (croppingValues.BottomBounding - croppingValues.TopBounding));

        if (residualWidth < 0)
        {
            residualWidth = 0;
        }

        if (residualHeight < 0)
        {
            residualHeight = 0;
        }

        // Walks the grid in row-major order until the counter k reaches index, leaving i and j as
        // that tile's column and row. k grows by width-1 inside a row and by one more between
        // rows, so index 4 in a 3-wide grid stops at i = 1, j = 1.
        for (j = 0; j < height; j++)
        {
            for (i = 0; i < width; i++)
            {
                if (k == index)
                {
                    break;
                }

                if (i < width - 1)
                {
                    k++;
                }
            }

            if (k == index)
            {
                break;
            }

            if (j < height - 1)
            {
                k++;
            }
        }

        for (var y = 0; y < classificationResult.Height; y++)
        {
            for (var x = 0; x < classificationResult.Width; x++)
            {
                // Padding is trimmed by comparing against width-2 and height-2. These tiles skip
                // the last residualWidth columns, the last residualHeight rows, or both. Every
                // other tile counts all values.
                if (i == width - 2 && j == height - 2)
                {
                    if (y < classificationResult.Height - residualHeight &&
                        x < classificationResult.Width - residualWidth)
                    {
                        if (classificationResult.Value[l] >= 0.5F)
                        {
                            whitePixels++;
                        }
                        else
                        {
                            blackPixels++;
                        }
                    }
                }
                else if (i == width - 2)
                {
                    if (x < classificationResult.Width - residualWidth)
                    {
                        if (classificationResult.Value[l] >= 0.5F)
                        {
                            whitePixels++;
                        }
                        else
                        {
                            blackPixels++;
                        }
                    }
                }
                else if (j == height - 2)
                {
                    if (y < classificationResult.Height - residualHeight)
                    {
                        if (classificationResult.Value[l] >= 0.5F)
                        {
                            whitePixels++;
                        }
                        else
                        {
                            blackPixels++;
                        }
                    }
                }
                else
                {
                    if (classificationResult.Value[l] >= 0.5F)
                    {
                        whitePixels++;
                    }
                    else
                    {
                        blackPixels++;
                    }
                }

                // l advances for every pixel, counted or not, so it stays aligned with the
                // row-major value array.
                l++;
            }
        }

        var testByteArr = classificationResult.Value.ToRgbA(4);

        // Pins the overlay bytes so the bitmap can use them directly. The release delegate frees
        // the pin once the bitmap lets go of the pixels.
        var handle = GCHandle.Alloc(testByteArr, GCHandleType.Pinned);
        var imageInfo = new SKImageInfo(classificationResult.Width, classificationResult.Height,
            SKImageInfo.PlatformColorType, SKAlphaType.Unpremul);

        residualImageBmp.InstallPixels(imageInfo, handle.AddrOfPinnedObject(), imageInfo.RowBytes,
            delegate { handle.Free(); }, null);

        imageStorage.AddClassifiedImageToArray(residualImageBmp, index);

        return (whitePixels, blackPixels);
    }

    public static double CalculatePartialAmount(double totalPixels, double whitePixels,
        bool withoutCorrection = false)
    {
        if (withoutCorrection)
        {
            // For example, 1000 white pixels of 65536 gives 0.0153 * 300 = 4.58. A totalPixels of
            // 0 yields NaN or infinity instead of throwing.
            return whitePixels / totalPixels * PARTIAL_MULTIPLIER;
        }

        return ApplyCorrectionFunction(whitePixels / totalPixels * PARTIAL_MULTIPLIER);
    }

    private static double ApplyCorrectionFunction(double value)
    {
        // Natural-log curve. 4.58 maps to ln(5.83) * 5 - 1.1655 ≈ 7.65, and zero white pixels maps
        // to about -0.05.
        return Math.Log(value + 1.25) * 5 - 1.1655;
    }
}
