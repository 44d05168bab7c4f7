/*
 * Creates PKCE pairs: random bytes become a URL-safe base64 verifier, whose ASCII bytes feed
 * CalculateChallenge, and the result is returned labelled "S256".
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Selviria.IoM.AppFramework.Authentication.OAuth2.Models;

namespace Selviria.IoM.AppFramework.Authentication.OAuth2.Pkce
{
    internal partial class Sha256ProofKeyCode : IProofKeyCode
    {
        /// <summary>
        /// 90 bytes encode to ((90 + 2) / 3) * 4 = 120 characters, inside PKCE's 43 to 128
        /// character verifier range.
        /// </summary>
        private const int VERIFIER_BYTECOUNT = 90;

        private static readonly HashAlgorithm SHA256_HASHPROVIDER = SHA256.Create();
        private static readonly RandomNumberGenerator RANDOM_NUMBER_PROVIDER = RandomNumberGenerator.Create();

        public CodeChallengePair CreateNewChallenge()
        {
            Span<byte> random = stackalloc byte[VERIFIER_BYTECOUNT];
            RANDOM_NUMBER_PROVIDER.GetBytes(random);

            Span<char> verifierChars =
                stackalloc char[Base64Url.GetArraySizeRequiredToEncode(VERIFIER_BYTECOUNT)];
            // The full span is used afterwards because 90 is a multiple of 3, so no '=' padding is
            // produced; another count could leave '=' at the span's end.
            Base64Url.Encode(random, verifierChars);

            Span<byte> verifierBytes = stackalloc byte[verifierChars.Length];
            // This is safe as Encode only accepts ASCII characters
            Encoding.ASCII.GetBytes(verifierChars, verifierBytes);

            var verifier = new string(verifierChars);
            var challenge = CalculateChallenge(verifierBytes);

            return new CodeChallengePair(challenge, verifier, "S256");
        }
    }
}
