/*
 * Exception type with no state of its own; both constructors forward everything to
 * ZenvabexDriverException.
 */
using System;
using System.Collections.Generic;

namespace Zenvabex.Exceptions.Driver
{
    public class ValreZoInterfaceNotFoundException : ZenvabexDriverException
    {
        /// <summary>
        /// Here the driver error text comes second and the resource id third, the reverse of the
        /// other constructor; the base call puts them back in the base's order.
        /// </summary>
        public ValreZoInterfaceNotFoundException(string message, string originalDriverErrorMessage, string resourceId, List<object> translationParamList = null)
           : base(message, resourceId, originalDriverErrorMessage, translationParamList)
        {
        }

        public ValreZoInterfaceNotFoundException(string message, string resourceId, string originalDriverErrorMessage, Exception innerException, List<object> translationParamList = null)
            : base(message, resourceId, originalDriverErrorMessage, innerException, translationParamList)
        {
        }
    }
}
