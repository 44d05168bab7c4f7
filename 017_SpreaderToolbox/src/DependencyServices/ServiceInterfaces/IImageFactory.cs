/*
 * Image contract that returns Xamarin.Forms ImageSource objects for machine types and countries,
 * and stores or loads raw image bytes by id. ImageSize comes from a static import of ImageFactory.
 */
using System.Threading.Tasks;
using static SpreaderToolbox.Services.System.ImageFactory;
using Xamarin.Forms;

namespace SpreaderToolbox.DependencyServices.ServiceInterfaces
{
    public interface IImageFactory
    {
        public ImageSource GetImageSource(
            string machineType,
            ImageSize imgSize
        );

        public string GetImgName(string machineType);

        public void StoreFileInDb(byte[] fileData, string mongoId);

        public ImageSource GetImageSourceCountry(string country);

        public byte[] LoadImageFromDb(string imageId);
        
        public Task<byte[]> LoadImageAsync(string id);
        
        /// <summary>
        /// When no fallbackImageSource is supplied, it stays null.
        /// </summary>
        public Task<ImageSource> LoadMaterialImageAsync(string id, ImageSource fallbackImageSource = null);
    }
}
