/*
 * Moves blob bytes between a file and memory, and deletes a blob's file. Reading fills a buffer
 * sized from the file length. Writing replaces the file's contents and then stamps its last-write
 * time from the blob's metadata. Deleting also detaches the persisted blob from its storage.
 */
using System;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.BlobStorage.FileSystem.IO;

namespace Selviria.IoM.AppFramework.BlobStorage.FileSystem
{
    static class FileAccess
    {
        public static async Task<Memory<byte>> ReadBlobFromFile(IFileInfo file)
        {
            // Buffer is sized from the file length at call time; reads repeat until it is full
            // and a stream that ends early raises an error.
            var content = new byte[file.Length].AsMemory();
            await using var stream = file.OpenRead();
            var offset = 0;
            while (offset < content.Length)
            {
                var read = await stream.ReadAsync(content.Slice(offset)).ConfigureAwait(false);
                if (read == 0)
                    throw new global::System.IO.EndOfStreamException();
                offset += read;
            }
            return content;
        }

        public static async Task WriteFileForBlob(IFileInfo file, IBlob blob)
        {
            await using (var stream = file.Create())
            {
                await stream.WriteAsync(blob.Contents).ConfigureAwait(false);
            }

            // Set only after the using block has closed the stream, so no write to the file comes
            // after the timestamp is set.
            file.LastWriteTimeUtc = blob.Meta.LastModifiedAt.UtcDateTime;
        }

        public static void DeleteFileForBlob(IFileInfo file, PersistedBlob blob)
        {
            file.Delete();
            // Attaching to null makes a later PersistedBlob.Remove on this blob throw instead of
            // deleting again.
            blob.AttachTo(null);
        }
    }
}
