/*
 * Produces short random ids from six cryptographically random non-zero bytes, Base64-encoded with
 * '/', '+' and '=' swapped or trimmed for URL-friendly text.
 */
using System.Security.Cryptography;
namespace SpreaderToolbox.Services
{
    /// <summary>Allows creating unique ids.</summary>
    public static class UniqueId
    {
        private static readonly RandomNumberGenerator RNG = RandomNumberGenerator.Create();
        private static readonly byte[] BUFFER = new byte[6];

        /// <summary>Generates a new uniqueId.</summary>
        /// <returns>A new (random) unique id.</returns>
        public static string Generate()
        {
            string uniqueId;

            // The static buffer is shared by all callers, so the lock keeps filling and encoding
            // together; six bytes encode to eight Base64 characters.
            lock (BUFFER)
            {
                RNG.GetNonZeroBytes(BUFFER);
                uniqueId = global::System.Convert.ToBase64String(BUFFER);
            }

            return uniqueId.Replace('/', '-').Replace('+', '_').TrimEnd('=');
        }
    }
}
