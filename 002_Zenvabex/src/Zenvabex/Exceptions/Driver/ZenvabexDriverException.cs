/*
 * Abstract base for driver failures that adds the driver's own error text to ZenvabexException.
 * Both constructors hand the message, resource id, optional format parameters and an optional
 * inner exception to the base. They then store the driver text, which callers can read but not
 * change.
 */
using System;
using System.Collections.Generic;

namespace Zenvabex.Exceptions.Driver
{
    public abstract class ZenvabexDriverException : ZenvabexException
    {
        protected ZenvabexDriverException(string message, string resourceId, string originalDriverErrorMessage, List<object> translationParamList = null)
            : base(message, resourceId, translationParamList)
        {
            OriginalDriverErrorMessage = originalDriverErrorMessage;
        }


        protected ZenvabexDriverException(string message, string resourceId, string originalDriverErrorMessage, Exception innerException, List<object> translationParamList = null)
            : base(message, resourceId, innerException, translationParamList)
        {
            OriginalDriverErrorMessage = originalDriverErrorMessage;
        }

        public string OriginalDriverErrorMessage { get; private set; }
    }
}
