using System;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.BlobStorage.FileSystem.IO;

namespace Selviria.IoM.AppFramework.BlobStorage.FileSystem
{
    static class FileAccess
    {
        public static async Task<Memory<byte>> ReadBlobFromFile(IFileInfo file)
        {
            // Buffer is sized from the file length at call time; a single ReadAsync is issued and
            // its returned count is not checked.
            var content = new byte[file.Length].AsMemory();
            await using var stream = file.OpenRead();
            await stream.ReadAsync(content).ConfigureAwait(false);
            return content;
        }

        public static async Task WriteFileForBlob(IFileInfo file, IBlob blob)
        {
            await using (var stream = file.Create())
            {
                await stream.WriteAsync(blob.Contents).ConfigureAwait(false);
            }

            // Set after the stream is disposed so closing the stream does not overwrite the
            // timestamp; ordering by age relies on this value.
            file.LastWriteTimeUtc = blob.Meta.LastModifiedAt.UtcDateTime;
        }

        public static void DeleteFileForBlob(IFileInfo file, PersistedBlob blob)
        {
            // Detaching afterwards means a blob whose delete threw stays attached and can be
            // removed again.
            file.Delete();
            blob.AttachTo(null);
        }
    }
}
