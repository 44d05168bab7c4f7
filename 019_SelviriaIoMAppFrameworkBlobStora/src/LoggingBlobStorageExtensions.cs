/*
 * Wraps any blob storage in a LoggingBlobStorage whose logger category is the given tag.
 */
using Microsoft.Extensions.Logging;

namespace Selviria.IoM.AppFramework.BlobStorage.FileSystem
{
    public static class LoggingBlobStorageExtensions
    {
        public static IBlobStorage WithLogging(this IBlobStorage storage, string tag, ILoggerFactory loggerFactory) =>
            new LoggingBlobStorage(tag, storage, loggerFactory);
    }
}
