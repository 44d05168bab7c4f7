using Selviria.IoM.AppFramework.BlobStorage.FileSystem.IO.Abstractions;

namespace Selviria.IoM.AppFramework.BlobStorage.FileSystem.IO
{
    /// <inheritdoc />
    /// <summary>
    ///     File system wrapper.
    /// </summary>
    [System.Serializable]
    public sealed class FileSystem : IFileSystem
    {
        /// <summary>
        ///     Initializes a new instance that uses <see cref="T:System.IO" /> calls.
        /// </summary>
        public FileSystem()
        {
            // Each factory gets this instance, so wrappers they create can reach the same file
            // system.
            this.DirectoryInfo = new DirectoryInfoFactory(this);
            this.FileInfo = new FileInfoFactory(this);
            this.Path = new PathWrapper();
        }

        /// <inheritdoc />
        /// <summary>
        ///     Returns a file info factory that creates wrapped
        ///     <see cref="T:System.IO.FileInfo" /> instances.
        /// </summary>
        public IFileInfoFactory FileInfo { get; }

        /// <inheritdoc />
        /// <summary>
        ///     Gets the <see cref="T:System.IO.Path" /> wrapper that performs all the actual calls
        /// </summary>
        public IPath Path { get; }

        /// <inheritdoc />
        /// <summary>
        ///     Gets the directory info factory that creates wrapped
        ///     <see cref="T:System.IO.DirectoryInfo" /> instances.
        /// </summary>
        public IDirectoryInfoFactory DirectoryInfo { get; }
    }
}
