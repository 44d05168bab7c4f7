using Selviria.IoM.UIFramework.Svg;
using SkiaSharp;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.Tests;

public class SvgImageSourceTests
{
    /// <summary>
    /// SvgImageSource.Create gives a StreamImageSource whose stream holds the drawn image.
    /// </summary>
    private static Task<Stream> Load(ImageSource source) => ((StreamImageSource)source).Stream(CancellationToken.None);

    [Fact]
    public async Task DrawsAnEmbeddedSvgAtTheAskedSize()
    {
        // The svg is an embedded resource of the assembly that holds Project, and it is drawn at
        // exactly 12 by 8 pixels.
        await using var png = await Load(SvgImageSource.Create("logo_my_selviria.svg", new Size(12, 8), null, typeof(Project).Assembly));

        using var bitmap = SKBitmap.Decode(png);
        Assert.Equal((12, 8), (bitmap.Width, bitmap.Height));
    }

    [Fact]
    public async Task FailsToLoadASvgTheAssemblyDoesNotHold()
    {
        // A name the assembly does not hold raises a FileNotFoundException.
        await Assert.ThrowsAsync<FileNotFoundException>(() => Load(SvgImageSource.Create("missing.svg", null, null, typeof(Project).Assembly)));
    }
}
