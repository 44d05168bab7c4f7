/*
 * Converts image bytes to JPEG bytes using the given float width and height.
 */
namespace SpreaderToolbox.DependencyServices.ServiceInterfaces
{
    public interface ImageConverter
    {
        byte[] ConvertImageToJpeg(byte[] imageData, float width, float height);
    }
}
