/*
 * Exception type with no members of its own that serves as a catchable base. Its constructors
 * forward the message, resource id, format parameters and optional inner exception unchanged to
 * ZenvabexException.
 */
using System;
using System.Collections.Generic;

namespace Zenvabex.Exceptions.Uds.Transport
{
    public class ZenvabexUdsTransportException : ZenvabexException
    {
        public ZenvabexUdsTransportException(string message, string resourceId, List<object> translationParamList = null)
           : base(message, resourceId, translationParamList)
        {
        }

        public ZenvabexUdsTransportException(string message, string resourceId, Exception innerException, List<object> translationParamList = null)
            : base(message, resourceId, innerException, translationParamList)
        {
        }
    }
}
