/*
 * Adds a chaining helper that percent-encodes key/value pairs through QueryString.Encode and
 * assigns the result to a UriBuilder's query.
 */
using System;
using System.Collections.Generic;
using Selviria.IoM.AppFramework.Authentication.OAuth2;

namespace Selviria.IoM.AppFramework.Authentication.Extensions.System
{
    public static class UriBuilderExtensions
    {
        public static UriBuilder SetQueryString(this UriBuilder builder,
            ICollection<KeyValuePair<string, string>> query)
        {
            // The whole existing query is replaced, not merged; a null collection makes
            // QueryString.Encode throw ArgumentNullException.
            builder.Query = QueryString.Encode(query);
            return builder;
        }
    }
}
