/*
 * Exception type that adds no state. Both constructors forward the plain message, the resource id
 * used for translated text, optional format parameters and, in the second, an inner exception to
 * ZenvabexException.
 */
using System;
using System.Collections.Generic;

namespace Zenvabex.Exceptions.Uds.Tool
{
    public class ZenvabexUdsConfiguratorException : ZenvabexException
    {
        public ZenvabexUdsConfiguratorException(string message, string resourceId, List<object> translationParamList = null)
           : base(message, resourceId, translationParamList)
        {
        }

        public ZenvabexUdsConfiguratorException(string message, string resourceId, Exception innerException, List<object> translationParamList = null)
            : base(message, resourceId, innerException, translationParamList)
        {
        }
    }
}
