/*
 * Image file contract that fetches resized images by id, width and height from remote, and stores
 * and loads material and easy images by id.
 */
using System.IO;
using System.Threading.Tasks;

namespace SpreaderToolbox.DependencyServices.ServiceInterfaces
{
    public interface IFileService
    {
        public Task<byte[]> GetSizedImageFromRemote(
            string id,
            int width,
            int height
        );

        /// <summary>
        /// The payload defaults to null, so callers may omit the stream.
        /// </summary>
        public void StoreMaterialImage(
            string id,
            Stream payload = null
        );

        public byte[] LoadMaterialImage(string id);
        
        public void StoreEasyImage(string id, Stream payload);
        
        void SyncEasyImage();
    }
}
