/*
 * Exception type with no members of its own. Both constructors forward the message, resource id,
 * optional format parameters and, in the second, an inner exception to ZenvabexException.
 */
using System;
using System.Collections.Generic;

namespace Zenvabex.Exceptions
{
    public class ZenvabexSystemNotSupportedException : ZenvabexException
    {
        public ZenvabexSystemNotSupportedException(string message, string resourceId, List<object> translationParamList = null)
            : base(message, resourceId, translationParamList)
        {
        }

        public ZenvabexSystemNotSupportedException(string message, string resourceId, Exception innerException, List<object> translationParamList = null)
            : base(message, resourceId, innerException, translationParamList)
        {
        }
    }
}
