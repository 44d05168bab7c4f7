/*
 * Exception type with no members of its own. The constructors hand the message, resource id,
 * optional format parameters and an optional inner exception to ZenvabexException.
 */
using System;
using System.Collections.Generic;

namespace Zenvabex.Exceptions.Uds
{
    public class ZenvabexUdsClientException : ZenvabexException
    {
        public ZenvabexUdsClientException(string message, string resourceId, List<object> translationParamList = null)
            : base(message, resourceId, translationParamList)
        {
        }

        public ZenvabexUdsClientException(string message, string resourceId, Exception innerException, List<object> translationParamList = null)
            : base(message, resourceId, innerException, translationParamList)
        {
        }
    }
}
