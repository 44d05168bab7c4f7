using System;
using System.Buffers;

namespace Selviria.IoM.AppFramework.Authentication.OAuth2.Pkce
{
    /// <summary>
    /// URL safe, padding removed, base64 encoder.
    /// </summary>
    internal static class Base64Url
    {
        /// <summary>
        /// Worked example: 90 bytes need ((90 + 2) / 3) * 4 = 120 chars; checked makes huge counts
        /// throw OverflowException instead of wrapping.
        /// </summary>
        public static int GetArraySizeRequiredToEncode(int count)
        {
            checked
            {
                // The final base64 encoded string can be up to 4 characters plus padding to the nearest 4 bytes.
                return ((count + 2) / 3) * 4;
            }
        }

        /// <summary>
        /// Encode
        /// </summary>
        /// <remarks>
        /// NOTE: Padding is removed.
        /// </remarks>
        public static string Encode(ReadOnlySpan<byte> input)
        {
            // Quick exit for empty strings
            if (input.IsEmpty)
            {
                return string.Empty;
            }

            // Sized for padded output; the padding is trimmed later, so the actual length is at
            // most this.
            var arraySize = GetArraySizeRequiredToEncode(input.Length);

            char[] tempToReturn = null;
            // Small buffers stay on the stack; larger ones are rented from the pool to avoid large
            // stack allocations.
            Span<char> temp = arraySize <= 128
                ? stackalloc char[arraySize]
                : tempToReturn = ArrayPool<char>.Shared.Rent(arraySize);
            var encodeLength = Encode(input, temp);
            // A rented array can be longer than requested, so only the written prefix becomes the
            // string.
            string result = new string(temp.Slice(0, encodeLength));

            if (tempToReturn != null)
            {
                // Caller is responsible for wiping as needed
                ArrayPool<char>.Shared.Return(tempToReturn, clearArray: false);
            }

            return result;
        }

        /// <summary>
        /// Returns the number of valid chars in output; output must hold at least
        /// GetArraySizeRequiredToEncode(input.Length) chars.
        /// </summary>
        public static int Encode(ReadOnlySpan<byte> input, Span<char> output)
        {
            // Quick exit for empty input
            if (input.IsEmpty)
            {
                return 0;
            }

            Convert.TryToBase64Chars(input, output, out int written);

            // Fix up '+', '/', and remove '='
            for (int i = 0; i < written; i++)
            {
                switch (output[i])
                {
                    case '+':
                        output[i] = '-';
                        break;
                    case '/':
                        output[i] = '_';
                        break;
                    // Padding appears only at the end, so the index of the first '=' is the
                    // unpadded length.
                    case '=':
                        // Don't need to use Trim as we don't
                        // grow output and have already written length
                        return i;
                }
            }

            return written;
        }
    }
}
