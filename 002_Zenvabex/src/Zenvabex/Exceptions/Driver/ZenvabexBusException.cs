/*
 * Exception type that derives from ZenvabexDriverException and has no members of its own. Its
 * constructors forward the message, resource id, driver error text, optional format parameters and
 * an optional inner exception unchanged.
 */
using System;
using System.Collections.Generic;

namespace Zenvabex.Exceptions.Driver
{
    public class ZenvabexBusException : ZenvabexDriverException
    {
        public ZenvabexBusException(string message, string resourceId, string originalDriverErrorMessage, List<object> translationParamList = null)
           : base(message, resourceId, originalDriverErrorMessage, translationParamList)
        {
        }

        public ZenvabexBusException(string message, string resourceId, string originalDriverErrorMessage, Exception innerException, List<object> translationParamList = null)
            : base(message, resourceId, originalDriverErrorMessage, innerException, translationParamList)
        {
        }
    }
}
