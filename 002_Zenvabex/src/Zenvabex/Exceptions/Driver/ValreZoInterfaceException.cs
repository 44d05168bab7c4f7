/*
 * Exception that adds nothing to ZenvabexDriverException. Its two constructors forward the
 * message, resource id, raw driver error text, optional format parameters and an optional inner
 * exception, so callers can catch it by type.
 */
using System;
using System.Collections.Generic;

namespace Zenvabex.Exceptions.Driver
{
    public class ValreZoInterfaceException : ZenvabexDriverException
    {
        public ValreZoInterfaceException(string message, string resourceId, string originalDriverErrorMessage, List<object> translationParamList = null)
            : base(message, resourceId, originalDriverErrorMessage, translationParamList)
        {
        }

        public ValreZoInterfaceException(string message, string resourceId, string originalDriverErrorMessage, Exception innerException, List<object> translationParamList = null)
            : base(message, resourceId, originalDriverErrorMessage, innerException, translationParamList)
        {
        }
    }
}
