/*
 * Binding converter that builds an image source from a byte array. If there is no usable array, it
 * falls back to a file named by the converter parameter and then to a fixed placeholder image.
 */
using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace SpreaderToolbox.Converter
{
    public class ByteArrayToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var img = value as byte[];
            var filePath = parameter as string;

            // Arrays of length 0 or 1 count as no image and fall through to the file paths.
            if (img != null && img.Length > 1)
            {
                // Convert to stream
                return ImageSource.FromStream(() => new MemoryStream(img));
            }

            if (filePath != null)
            {

                return ImageSource.FromFile(filePath);
            }

            return ImageSource.FromFile("streuer-placeholder.png");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
