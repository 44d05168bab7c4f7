/*
 * Exception type that adds no state. Both constructors pass the message, resource id, optional
 * format parameters and an optional inner exception to ZenvabexException.
 */
using System;
using System.Collections.Generic;

namespace Zenvabex.Exceptions
{
    public class ZenvabexParseException : ZenvabexException
    {
        public ZenvabexParseException(string message, string resourceId, List<object> translationParamList = null)
            : base(message, resourceId, translationParamList)
        {
        }

        public ZenvabexParseException(string message, string resourceId, Exception innerException, List<object> translationParamList = null)
            : base(message, resourceId, innerException, translationParamList)
        {
        }
    }
}
