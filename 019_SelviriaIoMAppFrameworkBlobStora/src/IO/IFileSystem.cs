using System;
using System.Collections.Generic;
using System.IO;

namespace Selviria.IoM.AppFramework.BlobStorage.FileSystem.IO
{
    /// <summary>
    /// The file system calls the storages make, behind interfaces.
    /// </summary>
    public interface IFileSystem
    {
        IFileInfoFactory FileInfo { get; }

        IPath Path { get; }

        IDirectoryInfoFactory DirectoryInfo { get; }
    }

    public interface IFileInfoFactory
    {
        /// <summary>
        /// The file need not exist when it is named.
        /// </summary>
        IFileInfo FromFileName(string fileName);
    }

    public interface IDirectoryInfoFactory
    {
        IDirectoryInfo FromDirectoryName(string directoryName);
    }

    public interface IPath
    {
        string Combine(string path1, string path2);
    }

    /// <summary>
    /// In FileInfoWrapper, Exists, Length and LastWriteTimeUtc are read afresh on each access, so
    /// successive reads may differ.
    /// </summary>
    public interface IFileInfo
    {
        IFileSystem FileSystem { get; }

        string Name { get; }

        string FullName { get; }

        bool Exists { get; }

        long Length { get; }

        DateTime LastWriteTimeUtc { get; set; }

        Stream OpenRead();

        /// <summary>
        /// Creates or truncates the file.
        /// </summary>
        Stream Create();

        void Delete();
    }

    public interface IDirectoryInfo
    {
        IFileSystem FileSystem { get; }

        string FullName { get; }

        bool Exists { get; }

        void Create();

        /// <summary>
        /// In DirectoryInfoWrapper the list is taken when called and holds no subdirectory
        /// contents.
        /// </summary>
        IEnumerable<IFileInfo> EnumerateFiles();
    }
}
