/*
 * Describes a stored blob by reading its last-modified time and size from the underlying file on
 * each access. Its name defaults to the file name but can be given separately.
 */
using System;
using Selviria.IoM.AppFramework.BlobStorage.FileSystem.IO;

namespace Selviria.IoM.AppFramework.BlobStorage.FileSystem
{
    class FileBlobInfo : IBlobInfo
    {
        public FileBlobInfo(IFileInfo file) : this(file, file.Name) {}
            
        public FileBlobInfo(IFileInfo file, string entryName)
        {
            File = file;
            Name = entryName;
        }

        public IFileInfo File { get; }

        public string Name { get; }

        /// <summary>
        /// Reflects changes made to the file after this object was created.
        /// </summary>
        public DateTimeOffset LastModifiedAt => File.LastWriteTimeUtc;

        public uint Size => (uint)File.Length;

        public override string ToString() => $"File BLOB {Name} (last modified at {LastModifiedAt}, {Size} bytes)";
    }
}
