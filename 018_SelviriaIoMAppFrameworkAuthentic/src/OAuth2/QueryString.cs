/*
 * Builds an application/x-www-form-urlencoded style query string from key/value pairs,
 * percent-encoding each side via Uris.EncodeString.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Selviria.IoM.AppFramework.Authentication.OAuth2
{
    public static class QueryString
    {
        /// <summary>
        /// Encode cid=abc&amp;callback=http%3A%2F%2Ffoo.com
        /// </summary>
        public static string Encode(ICollection<KeyValuePair<string, string>> inputs)
        {
            if (inputs == null)
            {
                throw new ArgumentNullException(nameof(inputs));
            }

            var buffer = new StringBuilder();
            var delimiter = string.Empty;
            foreach (var (key, value) in inputs)
            {
                buffer.Append(delimiter);
                Uris.EncodeString(key, buffer);
                buffer.Append('=');
                Uris.EncodeString(value, buffer);
                delimiter = "&";
            }

            return buffer.ToString();
        }
    }
}
