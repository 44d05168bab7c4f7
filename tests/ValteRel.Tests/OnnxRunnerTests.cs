using SkiaSharp;
using ValteRel.ImageManipulation.Recognition;
using ValteRel.Models;
using ValteRel.Runner;

namespace ValteRel.Tests;

public class OnnxRunnerTests
{
    /// <summary>
    /// A photo drawn in a background colour, with a mat rectangle and white squares (granules) on it, PNG encoded.
    /// </summary>
    static ImagePayload Photo(int width, int height, SKColor background, SKRectI mat, SKColor matColor, IEnumerable<SKRectI> granules)
    {
        using var bitmap = new SKBitmap(width, height);
        using (var canvas = new SKCanvas(bitmap))
        {
            canvas.Clear(background);
            using var paint = new SKPaint { Color = matColor };
            canvas.DrawRect(mat, paint);
            paint.Color = SKColors.White;
            foreach (var granule in granules)
                canvas.DrawRect(granule, paint);
        }
        using var data = bitmap.Encode(SKEncodedImageFormat.Png, 100);
        return new ImagePayload(data.ToArray(), width, height, 4);
    }

    [Fact]
    public void FullAi_photo_gives_the_covered_share_of_the_mat()
    {
        // The placeholder mat model reports the mat at [270, 810) x [480, 1440); the runner widens it by 20 on
        // each side to [250, 830) x [460, 1460). The placeholder tile model calls a pixel covered when it is light,
        // so the white left half of that box is a share of 0.5.
        var payload = Photo(1080, 1920, SKColors.Black, new SKRectI(250, 460, 830, 1460), SKColors.Black, new[] { new SKRectI(250, 460, 540, 1460) });
        var storage = new ImageStorage();

        var result = new OnnxRunner().ProcessImageFullAi(payload, storage);

        Assert.True(result.IsValid, result.ErrorMessage);
        // 0.5 * 300 = 150, corrected: ln(151.25) * 5 - 1.1655.
        Assert.Equal(Math.Log(151.25) * 5 - 1.1655, result.Coverage, 6);
        Assert.Equal(580, storage.CroppedColorImage.Width);
        Assert.Equal(3 * 4, storage.ClassifiedImages.Count(image => image != null));
    }

    /// <summary>20 px white granules every 60 px, 9 across and 16 down, from (140, 240).</summary>
    static IEnumerable<SKRectI> Granules()
    {
        for (var x = 140; x < 660; x += 60)
            for (var y = 240; y < 1160; y += 60)
                yield return new SKRectI(x, y, x + 20, y + 20);
    }

    [Fact]
    public void Filter_path_finds_a_blue_mat_and_rates_its_granules()
    {
        // Blue mat on grey, with 20 px white granules every 60 px.
        var payload = Photo(800, 1400, SKColors.Gray, new SKRectI(100, 200, 700, 1200), SKColors.Blue, Granules());

        var result = new OnnxRunner().ProcessImage(payload, new ImageStorage(), true);

        Assert.True(result.IsValid, result.ErrorMessage);
        // The mat edges are found at the first grey sample of the 1/5 image (x 95 and 700, y 195 and 1200),
        // then inset by 20: a crop of 565 x 965 holding all 9 x 16 granules.
        Assert.Equal(9 * 16 * 400 / (565.0 * 965) * 300, result.Coverage, 6);
    }

    [Fact]
    public void Filter_path_takes_the_photo_edge_as_the_edge_of_a_mat_reaching_it()
    {
        // As above, but the mat runs to the bottom of the photo: the downward scan meets no grey before the
        // border, so the edge is the first row outside the 1/5 image (y 1400), inset by 20 to 1380.
        var payload = Photo(800, 1400, SKColors.Gray, new SKRectI(100, 200, 700, 1400), SKColors.Blue, Granules());

        var result = new OnnxRunner().ProcessImage(payload, new ImageStorage(), true);

        Assert.True(result.IsValid, result.ErrorMessage);
        Assert.Equal(9 * 16 * 400 / (565.0 * 1165) * 300, result.Coverage, 6);
    }

    [Fact]
    public void Data_that_is_no_image_is_refused()
    {
        var payload = new ImagePayload(System.Text.Encoding.ASCII.GetBytes("no photo"), 1080, 1920, 4);

        var result = new OnnxRunner().ProcessImageFullAi(payload, new ImageStorage());

        Assert.False(result.IsValid);
        Assert.NotNull(result.ErrorMessage);
    }

    [Fact]
    public void FullAi_tiles_of_a_mat_reaching_the_photo_edge_stay_256_square()
    {
        // Widened by 20, the box [10, 1075) x [5, 1910) would reach past the 1080 x 1920 photo.
        using var photo = new SKBitmap(1080, 1920);
        var mat = new MatCoordinates { LeftBoundPoint = 10, RightBoundPoint = 1075, TopBoundPoint = 5, BottomBoundPoint = 1910 };
        var storage = new ImageStorage();

        var tiles = photo.ExtractImagesForNnAi(mat, storage, new CroppingValues());

        Assert.Equal(5 * 8, tiles.Length);
        Assert.All(tiles, tile => Assert.Equal((256, 256), (tile.Width, tile.Height)));
        Assert.Equal((1080, 1920), (storage.CroppedColorImage.Width, storage.CroppedColorImage.Height));
    }
}
