/*
 * A SkiaSharp canvas view that paints ColoredBackGroundImage and then overlays tiles cropped from
 * PredictedImages by PostImageCropper. The background is centred when it is narrower than the
 * screen, and scaled otherwise. Tiles are placed row by row in a grid of 256-pixel cells. The same
 * drawing also goes onto an offscreen bitmap. When every tile is present, that bitmap's bytes go
 * to FinalImage, which uses a two-way binding, and then the input bitmaps are disposed and
 * DrawingFinished is raised. Setting either input property triggers a repaint.
 */
namespace SpreaderToolbox.Models.UI.CustomControls;

using System;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using ValteRel.ImageManipulation.PostCalculation;
using Xamarin.Essentials;
using Xamarin.Forms;

public class EasycheckImageView : SKCanvasView
{
    /// <summary>
    /// Raised only after FinalImage has been set and the input bitmaps have been disposed.
    /// </summary>
    public event EventHandler DrawingFinished;

    /// <summary>
    /// Bound values go to SetValue, not to the CLR setter. The change callback calls
    /// InvalidateSurface directly.
    /// </summary>
    public static readonly BindableProperty ColoredBackGroundImageProperty = BindableProperty.Create(
    nameof(ColoredBackGroundImage),
    typeof(SKBitmap),
    typeof(SKCanvasView),
    null,
    BindingMode.OneWay,
    propertyChanged: ColoredBackGroundImagePropertyChanged);

    /// <summary>
    /// ColoredBackGroundImage property changed.
    /// </summary>
    /// <param name="bindable">Bindable.</param>
    /// <param name="oldValue">Old value.</param>
    /// <param name="newValue">New value.</param>
    private static void ColoredBackGroundImagePropertyChanged(BindableObject bindable, object oldValue,
    object newValue)
    {
        ((EasycheckImageView)bindable).InvalidateSurface();
    }

    public SKBitmap ColoredBackGroundImage
    {
        get => (SKBitmap)this.GetValue(ColoredBackGroundImageProperty);
        set
        {
            this.SetValue(ColoredBackGroundImageProperty, value);
            this.InvalidateSurface();
        }
    }

    /// <summary>
    /// Two-way, so the bytes written in OnPaintSurface flow back to the bound source.
    /// </summary>
    public static readonly BindableProperty FinalImageProperty = BindableProperty.Create(
    nameof(FinalImage),
    typeof(byte[]),
    typeof(SKCanvasView),
    null,
    BindingMode.TwoWay,
    propertyChanged: FinalImagePropertyChanged);

    /// <summary>
    /// Final image property changed.
    /// </summary>
    /// <param name="bindable">Bindable.</param>
    /// <param name="oldValue">Old value.</param>
    /// <param name="newValue">New value.</param>
    private static void FinalImagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((EasycheckImageView)bindable).FinalImage = (byte[])newValue;
    }

    /// <summary>
    /// Output, handed on to its binding's source. Setting it does not trigger a repaint.
    /// </summary>
    public byte[] FinalImage
    {
        get => (byte[])this.GetValue(FinalImageProperty);
        set
        {
            this.SetValue(FinalImageProperty, value);
        }
    }

    public static readonly BindableProperty PredictedImagesProperty = BindableProperty.Create(
    nameof(PredictedImages),
    typeof(SKBitmap[]),
    typeof(SKCanvasView),
    null,
    BindingMode.OneWay,
    propertyChanged: PredictedImagesPropertyChanged);

    /// <summary>
    /// Predicted images property changed.
    /// </summary>
    /// <param name="bindable">Bindable.</param>
    /// <param name="oldValue">Old value.</param>
    /// <param name="newValue">New value.</param>
    private static void PredictedImagesPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((EasycheckImageView)bindable).InvalidateSurface();
    }

    public SKBitmap[] PredictedImages
    {
        get => (SKBitmap[])this.GetValue(PredictedImagesProperty);
        set
        {
            this.SetValue(PredictedImagesProperty, value);
            this.InvalidateSurface();
        }
    }

    /// <summary>
    /// Called only once OnPaintSurface has found both inputs non-null. Each ClearValue fires its
    /// change callback, which invalidates the surface, and the next paint then returns early
    /// because the background is null.
    /// </summary>
    private void Dispose()
    {
        for (var i = 0; i < this.PredictedImages.Length; i++)
        {
            this.PredictedImages[i].Dispose();
            this.PredictedImages[i] = null;
        }

        this.ClearValue(PredictedImagesProperty);

        this.ColoredBackGroundImage.Dispose();
        this.ClearValue(ColoredBackGroundImageProperty);
    }

    protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
    {
        base.OnPaintSurface(e);

        // Widths are divided by (ratio − 0.1) and heights by (ratio + 0.1).
        double scalingFactor = 0.1;

        if (this.ColoredBackGroundImage == null)
        {
            return;
        }

        var imageStartingXPosition = 0;
        var resizeCanvas = false;

        var finalPictureWidth = this.ColoredBackGroundImage.Width;
        var finalPictureHeight = this.ColoredBackGroundImage.Height;

        // Converts pixel height to device-independent units using the unscaled bitmap height, even
        // when the drawn copy is scaled.
        this.HeightRequest = finalPictureHeight / DeviceDisplay.MainDisplayInfo.Density;

        if (DeviceDisplay.MainDisplayInfo.Width > this.ColoredBackGroundImage.Width)
        {
            // Centres horizontally: on a 1080-pixel-wide screen, an 800-pixel image starts at 540
            // − 400 = 140.
            imageStartingXPosition = (int)(DeviceDisplay.MainDisplayInfo.Width / 2 - this.ColoredBackGroundImage.Width / 2);
        }
        else
        {
            // Multiple picture px fill one screen px
            double multiplyer = this.ColoredBackGroundImage.Width / DeviceDisplay.MainDisplayInfo.Width;

            // Example: a 2160 × 1000 image on a 1080-pixel-wide screen gives a ratio of 2.0, so
            // the width becomes ceil(2160 / 1.9) = 1137 and the height becomes ceil(1000 / 2.1) =
            // 477.
            finalPictureWidth = (int)Math.Ceiling(finalPictureWidth / (multiplyer - scalingFactor));

            finalPictureHeight = (int)Math.Ceiling(finalPictureHeight / (multiplyer + scalingFactor));

            resizeCanvas = true;
        }

        var backroundCanvas = e.Surface.Canvas;

        // The background and the tiles below go onto the screen canvas and onto interChartCanvas,
        // whose bitmap becomes FinalImage.
        using var resizedColoredBackgroundImage = new SKBitmap(finalPictureWidth, finalPictureHeight);
        // Both bitmaps take the final size, which is the original size when no scaling happens;
        // they are disposed when the method returns.
        using var resizedFinishedImage = new SKBitmap(finalPictureWidth, finalPictureHeight);

        using var interChartCanvas = new SKCanvas(resizedFinishedImage);

        backroundCanvas.Clear();

        if (resizeCanvas)
        {
            // Scales the background to fill the destination bitmap's size.
            this.ColoredBackGroundImage.ScalePixels(resizedColoredBackgroundImage, SKFilterQuality.High);
            backroundCanvas.DrawBitmap(resizedColoredBackgroundImage, imageStartingXPosition, 0);
            interChartCanvas.DrawBitmap(resizedColoredBackgroundImage, 0, 0);
        }
        else
        {
            backroundCanvas.DrawBitmap(this.ColoredBackGroundImage, imageStartingXPosition, 0);
            interChartCanvas.DrawBitmap(this.ColoredBackGroundImage, 0, 0);
        }

        // The grid comes from the unscaled size: a width of 1000 gives ceil(3.90625) = 4 columns.
        var horizonalPics = (int)Math.Ceiling(this.ColoredBackGroundImage.Width / 256.0);
        var verticalPics = (int)Math.Ceiling(this.ColoredBackGroundImage.Height / 256.0);

        // Without predictions, only the background is painted; FinalImage is not set and nothing
        // is disposed.
        if (this.PredictedImages == null)
        {
            return;
        }

        var imageCounter = 0;
        var isEmptyInputCanvas = false;

        var predictedArraySegments = new SKBitmap[0];

        // The loop below reads this array in row-major order and needs at least horizonalPics ×
        // verticalPics entries.
        predictedArraySegments = PostImageCropper.CropPredictedImages(
        this.PredictedImages,
        this.ColoredBackGroundImage.Width,
        this.ColoredBackGroundImage.Height);

        var arrayVerticalCounter = 0;
        var arrayHorizonalCounter = 0;

        for (var j = 0; j < verticalPics; j++)
        {
            for (var i = 0; i < horizonalPics; i++)
            {
                // A null tile adds no width and sets the flag that stops FinalImage from being
                // published for this paint.
                if (predictedArraySegments[imageCounter] == null)
                {
                    imageCounter++;
                    isEmptyInputCanvas = true;

                    continue;
                }

                backroundCanvas.DrawBitmap(predictedArraySegments[imageCounter], imageStartingXPosition + arrayHorizonalCounter, arrayVerticalCounter);
                interChartCanvas.DrawBitmap(predictedArraySegments[imageCounter], arrayHorizonalCounter, arrayVerticalCounter);

                arrayHorizonalCounter += (int)predictedArraySegments[imageCounter].Width;

                imageCounter++;
            }

            // The row height comes from the row's last tile; if that tile is null, nothing is
            // added, so the next row starts at the same vertical offset.
            arrayVerticalCounter += (int)(predictedArraySegments[imageCounter - 1]?.Height ?? 0);
            arrayHorizonalCounter = 0;
        }

        backroundCanvas.Flush();
        interChartCanvas.Flush();

        // The output bytes are taken before Dispose releases the inputs, and listeners are told
        // only afterwards.
        if (!isEmptyInputCanvas)
        {
            this.FinalImage = resizedFinishedImage.Bytes;
            this.Dispose();
            this.RaiseDrawingFinished();
        }
    }

    private void RaiseDrawingFinished()
    {
        // Listeners receive this view as the sender and a new EventArgs.
        this.DrawingFinished?.Invoke(this, new EventArgs());
    }
}
