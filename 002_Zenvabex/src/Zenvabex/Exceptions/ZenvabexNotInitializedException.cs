/*
 * Exception type with no members of its own. Its constructors forward the message, resource id,
 * format parameters and optional inner exception unchanged to ZenvabexException.
 */
using System;
using System.Collections.Generic;

namespace Zenvabex.Exceptions
{
    public class ZenvabexNotInitializedException : ZenvabexException
    {
        public ZenvabexNotInitializedException(string message, string resourceId, List<object> translationParamList = null)
            : base(message, resourceId, translationParamList)
        {
        }

        public ZenvabexNotInitializedException(string message, string resourceId, Exception innerException, List<object> translationParamList = null)
            : base(message, resourceId, innerException, translationParamList)
        {
        }
    }
}
