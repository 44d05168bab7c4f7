/*
 * Adds no members. Both constructors forward the message, resource id, format parameters and
 * optional inner exception unchanged, so the localized text comes from ZenvabexException's
 * resource lookup.
 */
using System;
using System.Collections.Generic;

namespace Zenvabex.Exceptions.Uds.Transport
{
    /// <summary>
    /// Transport timeout; can be caught as a ZenvabexUdsTransportException.
    /// </summary>
    public class ZenvabexUdsTransportTimeoutException : ZenvabexUdsTransportException
    {
        public ZenvabexUdsTransportTimeoutException(string message, string resourceId, List<object> translationParamList = null)
            : base(message, resourceId, translationParamList)
        {

        }

        public ZenvabexUdsTransportTimeoutException(string message, string resourceId, Exception innerException, List<object> translationParamList = null)
            : base(message, resourceId, innerException, translationParamList)
        {
        }
    }
}
