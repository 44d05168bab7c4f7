/*
 * Percent-encodes text byte by byte after UTF-8 conversion, keeping only the RFC 3986 unreserved
 * characters literal.
 */
using System;
using System.Globalization;
using System.Text;

namespace Selviria.IoM.AppFramework.Authentication.OAuth2
{
    /// <summary>
    /// RFC 3986 Percent-Encoding.
    /// </summary>
    public static class Uris
    {
        public static void EncodeString(string unencoded, StringBuilder sb)
        {
            if (unencoded == null)
            {
                throw new ArgumentNullException(nameof(unencoded));
            }

            // Working on UTF-8 bytes means "é" becomes "%C3%A9", and a space becomes "%20", not
            // "+".
            var bytes = Encoding.UTF8.GetBytes(unencoded);
            foreach (var c in bytes)
            {
                if (IsUnreservedCharacter(c))
                {
                    // The cast is exact here because every unreserved byte is plain ASCII.
                    sb.Append((char) c);
                }
                else
                {
                    // Invariant culture and X2 give two uppercase hex digits, e.g. '/' becomes
                    // "%2F".
                    sb.AppendFormat(CultureInfo.InvariantCulture, "%{0:X2}", c);
                }
            }
        }

        public static string EncodeString(string unencoded)
        {
            var sb = new StringBuilder();
            EncodeString(unencoded, sb);

            return sb.ToString();
        }

        /// <summary>
        /// Takes a byte, so multi-byte UTF-8 sequences never match; char literals widen to int for
        /// the comparisons.
        /// </summary>
        public static bool IsUnreservedCharacter(byte chr)
        {
            // Per the RFC 3986 standard, these are the unreserved characters
            return
                chr >= 'A' && chr <= 'Z' ||
                chr >= 'a' && chr <= 'z' ||
                chr >= '0' && chr <= '9' ||
                chr == '-' || chr == '.' || chr == '_' || chr == '~';
        }
    }
}
