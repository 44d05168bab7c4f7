using System;

namespace Selviria.IoM.AppFramework.BlobStorage.Extension
{
    public static class SpanExtensions
    {
        /// <summary>
        /// Two lower-case hex digits per byte, e.g. { 0x0A, 0xFF } gives "0aff".
        /// </summary>
        public static string ToHexString(this Span<byte> bytes) => Convert.ToHexString(bytes).ToLowerInvariant();
    }
}
