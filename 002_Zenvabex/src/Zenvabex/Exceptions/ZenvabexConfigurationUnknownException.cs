/*
 * Exception type that adds no state. Both constructors forward the message, resource id, optional
 * format parameters and an optional inner exception to ZenvabexException, so it can be caught by
 * type.
 */
using System;
using System.Collections.Generic;

namespace Zenvabex.Exceptions
{
    public class ZenvabexConfigurationUnknownException : ZenvabexException
    {
        public ZenvabexConfigurationUnknownException(string message, string resourceId, List<object> translationParamList = null)
            : base(message, resourceId, translationParamList)
        {
        }

        public ZenvabexConfigurationUnknownException(string message, string resourceId, Exception innerException, List<object> translationParamList = null)
            : base(message, resourceId, innerException, translationParamList)
        {
        }
    }
}
