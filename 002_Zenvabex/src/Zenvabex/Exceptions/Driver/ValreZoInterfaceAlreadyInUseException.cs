/*
 * Exception type with no members of its own. Both constructors pass the message, resource id,
 * driver error text, optional format parameters and, in the second, an inner exception unchanged
 * to ZenvabexDriverException, so catch blocks can tell this case apart by type.
 */
using System;
using System.Collections.Generic;

namespace Zenvabex.Exceptions.Driver
{
    public class ValreZoInterfaceAlreadyInUseException : ZenvabexDriverException
    {
        public ValreZoInterfaceAlreadyInUseException(string message, string resourceId, string originalDriverErrorMessage, List<object> translationParamList = null)
           : base(message, resourceId, originalDriverErrorMessage, translationParamList)
        {
        }

        public ValreZoInterfaceAlreadyInUseException(string message, string resourceId, string originalDriverErrorMessage, Exception innerException, List<object> translationParamList = null)
            : base(message, resourceId, originalDriverErrorMessage, innerException, translationParamList)
        {
        }
    }
}
