using System;

namespace Selviria.IoM.AppFramework.Authentication.OAuth2.Pkce
{
    internal partial class Sha256ProofKeyCode
    {
        /// <summary>
        /// The S256 challenge: base64url, without padding, of the SHA-256 hash of the ASCII
        /// verifier.
        /// </summary>
        private static string CalculateChallenge(Span<byte> verifierBytes)
        {
            Span<byte> hash = stackalloc byte[SHA256_HASHPROVIDER.HashSize / 8];
            // The shared hash provider is not thread-safe.
            lock (SHA256_HASHPROVIDER)
            {
                SHA256_HASHPROVIDER.TryComputeHash(verifierBytes, hash, out _);
            }
            return Base64Url.Encode(hash);
        }
    }
}
