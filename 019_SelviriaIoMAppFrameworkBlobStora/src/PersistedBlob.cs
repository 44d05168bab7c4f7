/*
 * Pairs a blob's metadata and contents with the storage it currently belongs to, so the blob can
 * remove itself through that storage. Storages and the logging decorator change this link with
 * AttachTo. A successful Remove clears the link, so a second Remove throws.
 */
using System;
using System.Threading.Tasks;

namespace Selviria.IoM.AppFramework.BlobStorage.FileSystem
{
    sealed class PersistedBlob : Blob, IPersistedBlob
    {
        public PersistedBlob(IBlobStorage storage, IBlob blob) : this(storage, blob.Meta, blob.Contents)
        {
        }

        public PersistedBlob(IBlobStorage storage, IBlobInfo meta, ReadOnlyMemory<byte> contents) : base(meta, contents)
        {
            Storage = storage;
        }

        internal IBlobStorage Storage { get; private set; }

        public async Task<IBlob> Remove()
        {
            if (Storage == null)
            {
                throw new InvalidOperationException($"{GetType().Name} {Meta.Name} is not associated with a blob storage (anymore). Don't re-use a IPersistedBlob after removing it from a storage");
            }
            var blob = await Storage.Remove(this).ConfigureAwait(false);
            // Cleared only after the storage's Remove returns; if that call throws, the blob stays
            // attached and Remove can be tried again.
            Storage = null;
            return blob;
        }

        public override string ToString() => Meta.ToString();

        internal void AttachTo(IBlobStorage otherStorage) => Storage = otherStorage;
    }
}
