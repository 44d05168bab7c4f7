using System;
using System.IO;
using System.Linq;
using System.Reflection;
using SkiaSharp;
using Svg.Skia;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.Svg
{
    /// <summary>
    /// Image sources drawn from SVG files embedded in an assembly.
    /// </summary>
    public static class SvgImageSource
    {
        /// <summary>
        /// Creates an image of the embedded SVG whose resource name ends with <paramref name="path"/>
        /// (folders separated by dots). It is drawn at <paramref name="size"/> or at the SVG's own
        /// size, tinted with <paramref name="color"/> when one is given. Without an assembly the
        /// caller's assembly is searched. The SVG is read when the image is first loaded.
        /// </summary>
        public static ImageSource Create(string path, Size? size = null, Color? color = null, Assembly assembly = null)
        {
            if (string.IsNullOrWhiteSpace(path))
                throw new ArgumentException("An SVG resource path is required.", nameof(path));

            assembly ??= Assembly.GetCallingAssembly();
            return ImageSource.FromStream(() => Render(assembly, path, size, color));
        }

        private static Stream Render(Assembly assembly, string path, Size? size, Color? color)
        {
            var resourceName = assembly.GetManifestResourceNames()
                .FirstOrDefault(name => name == path || name.EndsWith("." + path, StringComparison.Ordinal))
                ?? throw new FileNotFoundException($"No embedded SVG '{path}' in {assembly.GetName().Name}.");

            using var resource = assembly.GetManifestResourceStream(resourceName);
            using var svg = new SKSvg();
            var picture = svg.Load(resource) ?? throw new InvalidDataException($"'{resourceName}' is no readable SVG.");

            var bounds = picture.CullRect;
            var width = Math.Max(1, (int)Math.Ceiling(size?.Width > 0 ? size.Value.Width : bounds.Width));
            var height = Math.Max(1, (int)Math.Ceiling(size?.Height > 0 ? size.Value.Height : bounds.Height));

            using var bitmap = new SKBitmap(width, height);
            using (var canvas = new SKCanvas(bitmap))
            using (var paint = new SKPaint())
            {
                canvas.Clear(SKColors.Transparent);
                if (bounds.Width > 0 && bounds.Height > 0)
                    canvas.Scale(width / bounds.Width, height / bounds.Height);
                if (color is Color tint)
                    paint.ColorFilter = SKColorFilter.CreateBlendMode(
                        new SKColor((byte)(tint.R * 255), (byte)(tint.G * 255), (byte)(tint.B * 255), (byte)(tint.A * 255)),
                        SKBlendMode.SrcIn);
                canvas.DrawPicture(picture, paint);
            }

            using var image = SKImage.FromBitmap(bitmap);
            var png = new MemoryStream();
            image.Encode(SKEncodedImageFormat.Png, 100).SaveTo(png);
            png.Position = 0;
            return png;
        }
    }
}
