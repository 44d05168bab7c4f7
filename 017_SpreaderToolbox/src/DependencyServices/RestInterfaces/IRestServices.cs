using System.IO;
using System.Threading.Tasks;

namespace SpreaderToolbox.DependencyServices.RestInterfaces
{
    /// <summary>
    /// Images of the backend's file storage: material images, and EasyCheck photos sent for
    /// training.
    /// </summary>
    public interface IFileStorageRestService
    {
        /// <summary>
        /// Null when the image could not be fetched.
        /// </summary>
        Task<byte[]> GetImageFromSystem(string id, int width, int height);

        Task<bool> PushEasycheckImgageOnRemote(MemoryStream image, string fileName);
    }

    /// <summary>
    /// The discs resource of the API.
    /// </summary>
    public interface IDiscRestService
    {
    }

    /// <summary>
    /// The machine profiles resource of the API.
    /// </summary>
    public interface IMachineProfileRestService
    {
    }

    /// <summary>
    /// The spread settings resource of the API.
    /// </summary>
    public interface ISpreadSettingRestService
    {
    }
}
