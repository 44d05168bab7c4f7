using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Selviria.IoM.AppFramework.BlobStorage.FileSystem.IO.Abstractions
{
    /// <summary>
    /// Creates <see cref="IFileInfo"/> instances over <see cref="System.IO.FileInfo"/>.
    /// </summary>
    public sealed class FileInfoFactory : IFileInfoFactory
    {
        private readonly IFileSystem fileSystem;

        public FileInfoFactory(IFileSystem fileSystem) => this.fileSystem = fileSystem;

        /// <summary>
        /// The file need not exist, so the wrapper can stand for a file that is yet to be created.
        /// </summary>
        public IFileInfo FromFileName(string fileName) => new FileInfoWrapper(fileSystem, new FileInfo(fileName));
    }

    /// <summary>
    /// Creates <see cref="IDirectoryInfo"/> instances over <see cref="System.IO.DirectoryInfo"/>.
    /// </summary>
    public sealed class DirectoryInfoFactory : IDirectoryInfoFactory
    {
        private readonly IFileSystem fileSystem;

        public DirectoryInfoFactory(IFileSystem fileSystem) => this.fileSystem = fileSystem;

        public IDirectoryInfo FromDirectoryName(string directoryName) => new DirectoryInfoWrapper(fileSystem, new DirectoryInfo(directoryName));
    }

    public sealed class PathWrapper : IPath
    {
        public string Combine(string path1, string path2) => Path.Combine(path1, path2);
    }

    /// <summary>
    /// Each property reads the file system anew, so a wrapper stays current while the file changes.
    /// </summary>
    internal sealed class FileInfoWrapper : IFileInfo
    {
        private readonly FileInfo file;

        public FileInfoWrapper(IFileSystem fileSystem, FileInfo file)
        {
            FileSystem = fileSystem;
            this.file = file;
        }

        public IFileSystem FileSystem { get; }

        public string Name => file.Name;

        public string FullName => file.FullName;

        /// <summary>
        /// Exists, Length and LastWriteTimeUtc go through Refreshed, so two reads can differ if the
        /// file changed between them. Name and FullName come from the path and need no refresh.
        /// </summary>
        public bool Exists => Refreshed.Exists;

        public long Length => Refreshed.Length;

        public DateTime LastWriteTimeUtc
        {
            get => Refreshed.LastWriteTimeUtc;
            // The setter writes straight to the file. The next read refreshes anyway, so no cached
            // value needs resetting.
            set => file.LastWriteTimeUtc = value;
        }

        private FileInfo Refreshed
        {
            get
            {
                file.Refresh();
                return file;
            }
        }

        public Stream OpenRead() => file.OpenRead();

        public Stream Create() => file.Create();

        public void Delete() => file.Delete();

        public override string ToString() => FullName;
    }

    internal sealed class DirectoryInfoWrapper : IDirectoryInfo
    {
        private readonly DirectoryInfo directory;

        public DirectoryInfoWrapper(IFileSystem fileSystem, DirectoryInfo directory)
        {
            FileSystem = fileSystem;
            this.directory = directory;
        }

        public IFileSystem FileSystem { get; }

        public string FullName => directory.FullName;

        public bool Exists
        {
            get
            {
                // Without Refresh, a directory created or deleted after this wrapper was made
                // would report a stale Exists.
                directory.Refresh();
                return directory.Exists;
            }
        }

        public void Create() => directory.Create();

        /// <summary>
        /// ToList lists the files at once. The result is a snapshot, and listing errors are thrown
        /// here rather than while iterating. Only files directly in the directory are listed.
        /// </summary>
        public IEnumerable<IFileInfo> EnumerateFiles() =>
            directory.EnumerateFiles().Select(f => (IFileInfo)new FileInfoWrapper(FileSystem, f)).ToList();
    }
}
