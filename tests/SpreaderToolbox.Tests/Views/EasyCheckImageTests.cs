using SkiaSharp;
using SpreaderToolbox.Models.UI.CustomControls;
using Xamarin.Forms;

namespace SpreaderToolbox.Tests.Views;

/// <summary>
/// The EasyCheck result image: the photo with the predicted tiles laid over it.
/// </summary>
public class EasyCheckImageTests
{
    private static readonly SharedToolbox Toolbox = SharedToolbox.Instance;

    private static SKBitmap Filled(SKColor color)
    {
        var bitmap = new SKBitmap(256, 256);
        bitmap.Erase(color);
        return bitmap;
    }

    [Fact]
    public void The_final_image_holds_the_predicted_tiles_over_the_photo()
    {
        // One photo of a single tile; the prediction covers it whole.
        using var expected = Filled(SKColors.Red);
        var finalImage = Toolbox.App.OnMain(() =>
        {
            var view = new EasycheckImageView { WidthRequest = 256, HeightRequest = 256 };
            view.ColoredBackGroundImage = Filled(SKColors.Blue);
            view.PredictedImages = new[] { Filled(SKColors.Red) };
            return view.FinalImage;
        });

        Assert.Equal(expected.Bytes, finalImage);
    }
}
