using System;

namespace Selviria.IoM.AppFramework.BlobStorage
{
    public class Blob : IBlob
    {
        /// <summary>
        /// Meta is taken as given. Nothing here ties its Size to the length of the contents.
        /// </summary>
        public Blob(IBlobInfo meta, ReadOnlyMemory<byte> contents)
        {
            Meta = meta;
            Contents = contents;
        }

        /// <summary>
        /// Size comes from the array length, so it matches the contents. A null array throws
        /// NullReferenceException here.
        /// </summary>
        public Blob(string name, DateTimeOffset lastModifiedAt, byte[] contents)
            : this(new BlobInfo(name, lastModifiedAt, (uint)contents.Length), contents)
        {
        }

        public IBlobInfo Meta { get; }

        public ReadOnlyMemory<byte> Contents { get; }

        private sealed class BlobInfo : IBlobInfo
        {
            public BlobInfo(string name, DateTimeOffset lastModifiedAt, uint size)
            {
                Name = name;
                LastModifiedAt = lastModifiedAt;
                Size = size;
            }

            public string Name { get; }

            public DateTimeOffset LastModifiedAt { get; }

            public uint Size { get; }

            public override string ToString() => $"BLOB {Name} (last modified at {LastModifiedAt}, {Size} bytes)";
        }
    }

    public class EntryNotFoundException : Exception
    {
        public EntryNotFoundException(string message) : base(message) {}
    }
}
