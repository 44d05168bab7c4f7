using Selviria.IoM.AppFramework.BlobStorage.FileSystem.IO;

namespace Selviria.IoM.AppFramework.BlobStorage.FileSystem.Extension.System.IO
{
    public static class DirectoryInfoExtensions
    {
        /// <summary>
        /// The file of the given name inside the directory, whether it exists or not.
        /// </summary>
        public static IFileInfo FileNamed(this IDirectoryInfo directory, string fileName) =>
            directory.FileSystem.FileInfo.FromFileName(directory.FileSystem.Path.Combine(directory.FullName, fileName));
    }
}
