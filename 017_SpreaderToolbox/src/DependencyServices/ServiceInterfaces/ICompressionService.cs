namespace SpreaderToolbox.DependencyServices.ServiceInterfaces
{
    /// <summary>
    /// Interface with platform dependent methods for compressing data
    /// </summary>
    public interface ICompressionService
    {
        /// <summary>
        /// Compresses uncompressed byte data
        /// </summary>
        /// <param name="decompressedData"> bytes to compress</param>
        /// <returns>GZip-compressed data</returns>
        byte[] Compress(byte[] decompressedData);

        /// <summary>
        /// Decompresses GZip-compressed byte data
        /// </summary>
        /// <param name="compressedData">compressed data</param>
        /// <returns> decompressed bytes</returns>
        byte[] DeCompress(byte[] compressedData);
    }
}
